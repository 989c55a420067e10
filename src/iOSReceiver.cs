/*
 * Maps each of four product IDs to a fixed count passed to GM.GiveSpinChance, from 62 down to 5;
 * any other ID is ignored.
 */
using UnityEngine;

public class iOSReceiver : MonoBehaviour
{
	public iOSReceiver()
	{
		
	}

	public void SpinnerPurchaseComplete(string productID)
	{
		if(productID == "com.pridelio.fangkuai.s0")
		{
			GM.GiveSpinChance(62);
		}
		else if(productID == "com.pridelio.fangkuai.s1")
		{
			GM.GiveSpinChance(30);
		}
		else if(productID == "com.pridelio.fangkuai.s2")
		{
			GM.GiveSpinChance(17);
		}
		else if(productID == "com.pridelio.fangkuai.s3")
		{
			GM.GiveSpinChance(5);
		}
	}

}
