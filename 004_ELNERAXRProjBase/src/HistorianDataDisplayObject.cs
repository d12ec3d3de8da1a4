/*
 * Data panel that reads a tag's values over HTTP. The request URL is built by putting the tag into
 * a URL format. The token is sent as the Authorization header, and the first entry of the
 * response's value array is used for every displayed number and for the update time.
 */
using System;
using BestHTTP;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ELNERA.XRProjBase
{
	[LibraryId("Historian")]
	[DefaultFolder("Historian")]
	public class HistorianDataDisplayObject : DataDisplayObject
	{
		[SerializeField, IgnoreField]
		string _urlFormat = null;
		[SerializeField]
		string _token = null;
		[SerializeField]
		string _tag = null;

		public string Token
		{
			get => _token;
			set => _token = value;
		}
		
		public string Tag
		{
			get => _tag;
			set => _tag = value;
		}
		
		/// <summary>
		/// Hidden everywhere but the editor.
		/// </summary>
		public override bool IsHidden => !Application.isEditor;
		/// <summary>
		/// Polling waits until both the token and the tag are set, and until then the base shows a
		/// red status.
		/// </summary>
		protected override bool CanFetch => !string.IsNullOrEmpty(Token) && !string.IsNullOrEmpty(Tag);

		protected override async UniTask<JToken> GetData()
		{
			var req = new HTTPRequest(new Uri(string.Format(_urlFormat, _tag)), HTTPMethods.Get);
			req.AddHeader("Authorization", _token);
			await req.Send();
			var res = req.Response;
			// Any status other than 200 throws. The base FetchData catches it, logs it and shows a
			// red status.
			if (res.StatusCode != 200)
				throw new Exception($"{req.Uri} - {res.StatusCode}\n{res.DataAsText}");

			var data = JsonConvert.DeserializeObject<JObject>(res.DataAsText);
			// Only the first element of the value array is used.
			return data["value"][0];
		}

		protected override string GetNumberData(JToken data, NumberDataMode mode)
		{
			// The JSON key is the enum name, so Average reads data["Average"]. The value is shown
			// with two decimals followed by the Unit text: 3.14159 with unit bar becomes 3.14bar.
			return $"{data[$"{mode.ToString()}"].ToObject<float>():F2}{data["Unit"]}";
		}

		protected override DateTime GetUpdateDateTime(JToken data)
		{
			return data["LastDateTime"].ToObject<DateTime>();
		}
	}
}
