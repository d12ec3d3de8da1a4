/*
 * Stores a controller recording as a list of frames, each holding copies of every button,
 * single-axis and vector-axis state plus the pose. RecordFrame polls an IVRInputSource in enum
 * order into reusable arrays and stores clones of them. Playback reads the frame at the base
 * class's FrameIndex and looks states up by the enum's integer value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [System.Serializable]
    public struct ViveControllerFrame
    {
        public ButtonState[] ButtonStates;
        public SingleAxisState[] SingleStates;
        public VectorAxisState[] VectorStates;
        public PoseState PoseState;

        public ButtonState GetButton(ButtonId button)
        {
            // Casting the id to int finds the slot RecordFrame filled, since it fills in
            // Enum.GetValues order, which is sorted by value. This matches when the values run 0,
            // 1, 2 and so on.
            int index = (int)button;
            return ButtonStates[index];
        }

        public SingleAxisState GetSingleAxis(SingleAxisId axis)
        {
            int index = (int)axis;
            return SingleStates[index];
        }

        public VectorAxisState GetVectorAxis(VectorAxisId axis)
        {
            int index = (int)axis;
            return VectorStates[index];
        }
    }
    
    public class ViveControllerClip : RecorderClip
    {
        /// <summary>
        /// CurrentFrame returns this past the end; all its fields are default, so its arrays are
        /// null.
        /// </summary>
        private static readonly ViveControllerFrame DefaultFrame = new();
        
        public List<ViveControllerFrame> Frames = new();

        private ButtonId[] _buttonIds;
        private SingleAxisId[] _singleIds;
        private VectorAxisId[] _vectorIds;
        private ButtonState[] _buttons;
        private SingleAxisState[] _singles;
        private VectorAxisState[] _vectors;

        public override int FrameCount => Frames.Count;
        public ViveControllerFrame CurrentFrame => FrameIndex >= Frames.Count ? DefaultFrame : Frames[FrameIndex];

        /// <summary>
        /// This is default at the first frame or past the end; at FrameIndex 3 it is Frames[2].
        /// </summary>
        public ViveControllerFrame PreviousFrame => FrameIndex <= 0 || (FrameIndex >= Frames.Count) ? default : Frames[FrameIndex-1];
        
        private T[] GetEnumArray<T>(ref T[] array)
        {
            // Enum values are fetched once and cached in the field passed by ref.
            if (array == null)
                array = System.Enum.GetValues(typeof(T)).Cast<T>().ToArray();
            return array;
        }

        public T[] GetArray<T>(ref T[] array, int size)
        {
            // The size counts only on first use; later calls return the cached array whatever size
            // is passed.
            if (array == null)
                array = new T[size];
            return array;
        }

        public ButtonId[] ButtonIds => GetEnumArray(ref _buttonIds);
        public SingleAxisId[] SingleIds => GetEnumArray(ref _singleIds);
        public VectorAxisId[] VectorIds => GetEnumArray(ref _vectorIds);
        /// <summary>
        /// This reads _buttonIds directly, so ButtonIds must have been read first; RecordFrame's
        /// loop condition does that.
        /// </summary>
        public ButtonState[] Buttons => GetArray(ref _buttons, _buttonIds.Length);
        public SingleAxisState[] Singles => GetArray(ref _singles, _singleIds.Length);
        public VectorAxisState[] Vectors => GetArray(ref _vectors, _vectorIds.Length);
        
        public void RecordFrame(IVRInputSource source)
        {
            for (int i = 0; i < ButtonIds.Length; i++)
            {
                var button = source.GetButton(ButtonIds[i]);
                // The Buttons, Singles and Vectors arrays are reused every call; each frame keeps
                // copies of them.
                Buttons[i] = button;
            }

            for (int i = 0; i < SingleIds.Length; i++)
            {
                var single = source.GetSingleAxis(SingleIds[i]);
                Singles[i] = single;
            }
            
            for (int i = 0; i < VectorIds.Length; i++)
            {
                var vector = source.GetVectorAxis(VectorIds[i]);
                Vectors[i] = vector;
            }

            ViveControllerFrame frame = new()
            {
                ButtonStates = (ButtonState[])Buttons.Clone(),
                SingleStates = (SingleAxisState[])Singles.Clone(),
                VectorStates = (VectorAxisState[])Vectors.Clone(),
                PoseState = source.GetPose()
            };
            
            Frames.Add(frame);
        }

        public ButtonState GetButton(ButtonId button) => CurrentFrame.GetButton(button);

        public SingleAxisState GetSingleAxis(SingleAxisId axis) => CurrentFrame.GetSingleAxis(axis);

        public VectorAxisState GetVectorAxis(VectorAxisId axis) => CurrentFrame.GetVectorAxis(axis);

        public PoseState GetPose() => CurrentFrame.PoseState;

        public override void Clear()
        {
            // Only frames are removed; the cached id and state arrays are kept for later
            // recording.
            Frames.Clear();
        }
    }
}
