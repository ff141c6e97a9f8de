/*
 * Each case is a distinct power-of-two bit, from CASE00 = 1 up to CASE14 = 16384, so codes combine
 * with OR. For example, CASE00 | CASE03 is 9.
 */
using System;

namespace EvdeMex.App.ReversiD.Utils
{
	/// <summary>
	/// 診断処理で使用する識別コード
	/// </summary>
	[Flags]
	public enum DiagnosticCode
	{
		CASE00 = 1,
		CASE01 = 2,
		CASE02 = 4,
		CASE03 = 8,
		CASE04 = 16,
		CASE05 = 32,
		CASE06 = 64,
		CASE07 = 128,
		CASE08 = 256,
		CASE09 = 512,
		CASE10 = 1024,
		CASE11 = 2048,
		CASE12 = 4096,
		CASE13 = 8192,
		CASE14 = 16384,
	}
}
