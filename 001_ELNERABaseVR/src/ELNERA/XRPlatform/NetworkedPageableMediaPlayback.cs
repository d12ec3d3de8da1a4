using System.Collections;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.XRPlatform
{
	public class NetworkedPageableMediaPlayback : NetworkedBehaviour
	{
		private IPageablePlayback _playback;
		private int _lastPage;

		private void Awake()
		{
			// Pegando o controlador de mídia
			_playback = GetComponent<IPageablePlayback>();
			_playback.OnLoad += OnLoad;
		}

		private void OnLoad(IMedia media)
		{
			// Sistema de sincronização de página
			_lastPage = _playback.Page;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			StartCoroutine(SendRoutine());
		}

		private IEnumerator SendRoutine()
		{
			while (enabled)
			{
				// A cada meio segundo checa se algo mudou.
				yield return new WaitForSecondsRealtime(0.5f);
				if (_playback.Media != null && _playback.Page != _lastPage)
				{
					// Se a página atual for diferente da última, manda sinal de RPC para mudar para a atual.
					_lastPage = _playback.Page;
					RPC(nameof(RPC_UpdatePage), RpcTarget.Others, new object[] { _playback.Page });
				}
			}
		}

		[PunRPC]
		private void RPC_UpdatePage(int page)
		{
			// O parâmetro PunRPC indica que isso é uma chamada remota de procedimento, apenas um ponto de entrada para o RPC.
			// Portanto altera a página e registra em sua variável para valores atualizados
			_playback.Page = page;
			_lastPage = page;
		}
	}
}
