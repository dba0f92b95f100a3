using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace RalraLia
{
	/// <summary>
	/// One HTTP GET, run as a coroutine: the callback gets the response text once it has come.
	/// A request that fails is logged and the callback is not called.
	/// </summary>
	public class WebRequest
	{
		private static HttpClient sClient = new HttpClient();

		private string mUrl;
		private CustomDelegate.void_String mCallback;
		private Dictionary<string, string> mHeaders = new Dictionary<string, string>();

		public void SetUrl(string url)
		{
			mUrl = url;
		}

		public void SetCallback(CustomDelegate.void_String callback)
		{
			mCallback = callback;
		}

		public void Addheader(string name, string value)
		{
			mHeaders[name] = value;
		}

		public IEnumerator StartRequest()
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, mUrl);
			foreach (var header in mHeaders)
			{
				request.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			Task<string> task = Send(request);
			while (!task.IsCompleted)
			{
				yield return null;
			}
			if (task.IsFaulted)
			{
				Debug.LogError("WebRequest " + mUrl + ": " + task.Exception.InnerException.Message);
			}
			else if (mCallback != null)
			{
				mCallback(task.Result);
			}
		}

		private static async Task<string> Send(HttpRequestMessage request)
		{
			HttpResponseMessage response = await sClient.SendAsync(request);
			return await response.Content.ReadAsStringAsync();
		}
	}
}
