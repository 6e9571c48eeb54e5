// Stand-in for the Facebook SDK pieces that the Pay example calls: FB.Canvas.Pay, FacebookDelegate,
// IPayResult and the examples' MenuBase. Billing is not rebuilt: Pay never takes a payment and always
// answers that the product is unpaid.
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string RawResult { get; }
	}

	public interface IPayResult : IResult
	{
	}

	public static class FB
	{
		public static class Canvas
		{
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				callback?.Invoke(new PayResult { RawResult = JsonSerializer.Serialize(new { product, action, quantity, status = "unpaid" }) });
			}
		}

		class PayResult : IPayResult
		{
			public string RawResult { get; set; }
		}
	}
}

namespace Facebook.Unity.Example
{
	internal abstract class MenuBase : MonoBehaviour
	{
		string lastResponse;

		protected abstract void GetGui();

		void OnGUI()
		{
			GetGui();
			if (lastResponse != null)
				GUILayout.Label("Result: " + lastResponse);
		}

		protected void LabelAndTextField(string label, ref string text)
		{
			GUILayout.Label(label);
			text = GUILayout.TextField(text);
		}

		protected bool Button(string label) => GUILayout.Button(label);

		protected void HandleResult(IResult result)
		{
			lastResponse = result.RawResult;
		}
	}
}
