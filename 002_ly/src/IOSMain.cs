/*
 * Runs in-app purchases on iOS as a Unity component: Buy records the pending product and calls
 * IOSPlatform.Buy, and the native result comes back through the two U3D_ios_app_transaction
 * methods. On success the receipt, product id and local player index go to
 * PortalClient.ProcessReceipt; the server reply arrives as a client event subscribed in Start and
 * removed in OnDestroy, and only that reply finishes the transaction and reports success through
 * mBuyCB. A per-user file cache keeps product ids and receipts as two parallel lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using ly;

public class IOSMain : MonoBehaviour
{
    private const string mCacheProductFileName = "CacheProductIdSet";

	public delegate void deleBuyCallBack(bool success);
	public deleBuyCallBack mBuyCB = null;
	public bool mBuySuccess = false;

	/// <summary>
	/// Parallel lists: the receipt at index i belongs to the product id at index i, so every add
	/// and remove must touch both.
	/// </summary>
	private List<string> mCacheProductIds = new List<string>();
	private List<string> mCacheReceipts = new List<string>();

	/// <summary>
	/// An empty string means no purchase is pending; Buy refuses to start while this holds a
	/// product id.
	/// </summary>
	private string mBuyingProductId = "";

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LoadCache()
	{
        string filePath = AssetManager.GetLocalPathNoPrefix(mCacheProductFileName);
        if (!File.Exists(filePath))
		{
			return;
		}
        FileStream stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
		if(stream.Length == 0)
		{
			stream.Close();
			return;
		}
		byte[] b = new byte[stream.Length];
		stream.Read(b, 0, (int)stream.Length);
		stream.Close();
		string content = AssetManager.BinToUtf8(b);

		// File layout is the user on the first line, then alternating product id and receipt
		// lines; for example u1, P1, R1 gives ids [P1] and receipts [R1].
		string[] lines = content.Split(new string[]{"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
		bool isTag = true;
		for(int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			string str = line.Trim();
			if(str.Length == 0)
			{
				continue;
			}
			if(i == 0)
            {
                string user = str;
                // A cache written for another user is ignored and nothing is loaded.
                if (user != ly.PortalClient.GetInstance().User)
                {
                    return;
                }
				continue;
			}
			if(isTag)
			{
				mCacheProductIds.Add(str);
				isTag = false;
			}
			else
			{
				mCacheReceipts.Add(str);
				isTag = true;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveCacheProduct(string productId)
	{
		// Searches from the end and removes only the latest match, at the same index in both
		// lists.
		for(int i = mCacheProductIds.Count - 1; i >= 0; i--)
		{
			if(mCacheProductIds[i] == productId)
			{
				mCacheProductIds.RemoveAt(i);
				mCacheReceipts.RemoveAt(i);
				return;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void WriteCache()
	{
		// With no entries the method returns without touching the file, so an older file stays on
		// disk.
		if(mCacheProductIds.Count == 0)
		{
			return;
		}
        string filePath = AssetManager.GetLocalPathNoPrefix(mCacheProductFileName);
        FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess. ReadWrite);
		string content = ly.PortalClient.GetInstance().User + "\r\n";
		for(int i = 0; i < mCacheProductIds.Count; i++)
		{
			string productId = mCacheProductIds[i];
			string receipt = mCacheReceipts[i];
			content += productId.ToString() + "\r\n";
			content += receipt + "\r\n";
		}
		byte[] b = Encoding.UTF8.GetBytes(content);
		stream.Write(b, 0, b.Length);
		stream.Flush();
		stream.Close();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDestroy()
    {
        ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_PROCESS_RECEIPT_REPLY, OnReceiptReply);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_PROCESS_RECEIPT_REPLY, OnReceiptReply);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Buy(string productId)
    {
		if(mBuyingProductId != "")
        {
			Debug.Log("Buying product:" + mBuyingProductId);
			return;
        }

		mBuyingProductId = productId;
        IOSPlatform.Buy(productId);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_ios_app_transaction_success(string receipt)
    {
		mBuySuccess = true;
		Debug.Log("Buy item success. product:" + mBuyingProductId);
		string productId = mBuyingProductId;
		// Cleared before the receipt is sent so a new Buy is accepted; mBuyCB is not called here
		// but only after the receipt reply.
		mBuyingProductId = "";
        ly.PortalClient.GetInstance().ProcessReceipt(receipt, productId, ly.Game.GetInstance().LocalPlayerID.obj_idx);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_ios_app_transaction_failed(string productTag)
    {
		mBuySuccess = false;
		Debug.Log("Buy item failed. product:" + mBuyingProductId);
		mBuyingProductId = "";
		if(mBuyCB != null)
		{
			mBuyCB(false);
		}
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnReceiptReply(CEventBaseArgs arg)
    {
        var args = arg.arg as object[];
        var state = (int)args[2];
        var receipt = args[3] as string;
        // Reply args hold the state at index 2 and the receipt at index 3; only state 0 calls
        // TransactionFinish, and any other state reports failure without it.
        if (state == 0)
        {
            IOSPlatform.TransactionFinish(receipt);
			if(mBuyCB != null)
			{
				mBuyCB(true);
			}
        }
        else
        {
			if(mBuyCB != null)
			{
				mBuyCB(false);
			}
            Debug.Log("Receipt reply. state:" + state);
        }
    }
}
