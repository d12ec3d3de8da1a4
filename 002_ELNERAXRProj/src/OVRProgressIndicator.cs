/*
 * Shows progress by setting the shared material's alpha cutoff to one minus currentProgress every
 * frame, so 0.7 gives 0.3.
 */
using UnityEngine;

public class OVRProgressIndicator : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float currentProgress = 0.7f;

    public MeshRenderer progressImage;

    private void Awake()
    {
        progressImage.sortingOrder = 150;
    }

    private void Update()
    {
        progressImage.sharedMaterial.SetFloat("_AlphaCutoff", 1f - currentProgress);
    }
}
