namespace ELNERA.XRProjBase
{
    /// <summary>
    /// How a timeline is being evaluated: while playing, and whether the time jumped (a seek).
    /// </summary>
    public readonly struct PlayerState
    {
        public bool IsPlaying { get; }
        public bool Seek { get; }

        public PlayerState(bool isPlaying, bool seek = false)
        {
            IsPlaying = isPlaying;
            Seek = seek;
        }
    }
}
