/*
 * MonoBehaviour whose Start and Update methods contain no statements.
 */
using UnityEngine;

public class XRendererEditorProcessor : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
