/*
 * Window actions whose quit asks the editor scene first, handing it the base quit to run.
 */
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Zenject;

namespace ELNERA.XRProj
{
    public class EditorWindowActions : WindowActions
    {
        [Inject] private EditorScene _editor;

        protected override void Quit() => _editor.CheckIfCanExecute(base.Quit);
    }
}
