using System.Collections;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using UnityEngine;
using Photon.Pun;

namespace ELNERA.XRPlatform
{
	public class NetworkedZoomableMediaPlayback : NetworkedBehaviour
	{
		private IZoomableMediaPlayback _playback;
		private float _lastZoom;
		private Vector2 _lastScroll;

		private void Awake()
		{
			// Pegando o controlador de mídia
			_playback = GetComponent<IZoomableMediaPlayback>();
			_playback.OnLoad += OnLoad;
		}

		private void OnLoad(IMedia media)
		{
			// Sistema de sincronização
			_lastScroll = _playback.NormalizedScroll;
			_lastZoom = _playback.Zoom;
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
				if (_playback.Media != null)
				{
					var zoom = _playback.Zoom;
					var scroll = _playback.NormalizedScroll;

					if (!Mathf.Approximately(zoom, _lastZoom))
					{
						// Se o zoom atual for diferente do último, manda sinal de RPC para mudar o zoom para o atual.
						RPC(nameof(RPC_UpdateZoom), RpcTarget.Others, new object[] { _playback.Zoom });
						_lastZoom = zoom;
					}
					if (scroll != _lastScroll)
					{
						// Se a rolagem atual for diferente da última, manda sinal de RPC para mudar para a atual.
						RPC(nameof(RPC_UpdateScroll), RpcTarget.Others, new object[] { _playback.NormalizedScroll });
						_lastScroll = scroll;
					}
				}
			}
		}

		[PunRPC]
		private void RPC_UpdateZoom(float zoom)
		{
			// O parâmetro PunRPC indica que isso é uma chamada remota de procedimento, apenas um ponto de entrada para o RPC.
			// Portanto modificamos o zoom e registramos em sua variável para valores atualizados
			_playback.Zoom = zoom;
			_lastZoom = zoom;
		}

		[PunRPC]
		private void RPC_UpdateScroll(Vector2 scroll)
		{
			// O parâmetro PunRPC indica que isso é uma chamada remota de procedimento, apenas um ponto de entrada para o RPC.
			// Portanto modificamos a rolagem e registramos em sua variável para valores atualizados
			_playback.NormalizedScroll = scroll;
			_lastScroll = scroll;
		}
	}
}
