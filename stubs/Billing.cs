// Stand-in for the app store's in-app billing (StoreKit on iOS, Google Play billing on Android): no payment can be
// made on this machine, so every purchase is answered unpaid; only a test's own call may make it answer paid.
using System;

public static class InAppBilling
{
	static bool answerPaid;

	/// <summary>For a test's own use only: the purchases that follow are answered paid (true) or unpaid (false).</summary>
	public static void AnswerPaidInTest(bool paid) { answerPaid = paid; }

	public static void Purchase(string productId, Action<bool> onPurchased)
	{
		Console.WriteLine("[Billing] purchase " + productId + ": " + (answerPaid ? "paid" : "unpaid"));
		onPurchased(answerPaid);
	}
}
