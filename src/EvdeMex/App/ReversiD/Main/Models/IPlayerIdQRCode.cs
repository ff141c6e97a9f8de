/*
 * Holds a QR code string, its decoded bytes, and an expiry time checked by IsExpireTime.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IPlayerIdQRCode
	{
		string QRCode{ get; }
		double ExpireTime{ get; }
		byte[] DecodeQRCodeBytes{ get; }

		bool IsExpireTime( double nowTime );

	}
}
