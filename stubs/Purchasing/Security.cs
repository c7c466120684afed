// Stand-in for the store plug-in's receipt validation (UnityEngine.Purchasing.Security): a billing service, not rebuilt.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		string transactionID { get; }
	}

	class StandInReceipt : IPurchaseReceipt
	{
		public string bundleId { get; }
		public string productID { get; }
		public string transactionID { get; }
		public StandInReceipt(string bundleId, string productID, string transactionID) { this.bundleId = bundleId; this.productID = productID; this.transactionID = transactionID; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	// Accepts only receipts the stand-in store issued for this bundle id; the key bytes are not used.
	public class CrossPlatformValidator
	{
		readonly string bundleId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRoot, string bundleId) => this.bundleId = bundleId;

		public IPurchaseReceipt[] Validate(string receipt)
		{
			if (receipt == null || !StandInStore.Issued.TryGetValue(receipt, out var issued))
				throw new IAPSecurityException("receipt not issued by this store");
			if (issued.bundleId != bundleId)
				throw new IAPSecurityException("receipt issued for " + issued.bundleId + ", not " + bundleId);
			return new IPurchaseReceipt[] { issued };
		}
	}
}
