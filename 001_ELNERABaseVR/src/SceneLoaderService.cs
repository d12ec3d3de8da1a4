using Photon.Pun;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace ELNERA.BaseVR
{
	public class SceneLoaderService : MonoBehaviour
	{
		public void Load(string sceneName, bool isVR, string playerName)
		{
			StartCoroutine(LoadScene(sceneName, isVR, playerName));
		}

		private IEnumerator LoadScene(string sceneName, bool isVR, string playerName)
		{
			// Disable message queue so that we don't want to ourselves before spawned in
			PhotonNetwork.IsMessageQueueRunning = false;

			yield return SceneManager.LoadSceneAsync(sceneName);

			// Since the scene may send removed objects in it's start function, wait a bit before accepting input
			yield return new WaitForSeconds(0.1f);

			PhotonNetwork.IsMessageQueueRunning = true;

			// Spawning happens only after the queue resumes, then the nickname is set.
			PlayerSpawner.Instance.SpawnPlayer(isVR);

			// Set our name so other clients know who we are
			PhotonNetwork.LocalPlayer.NickName = playerName;
		}
	}
}
