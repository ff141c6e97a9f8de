/*
 * Describes a received gift with its title, reward, new flag, open check, and receive, open and
 * expiry times as doubles.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IGift
	{
		int Id{ get; }
		string Title{ get; }
		double ReceiveTime{ get; }
		double OpenTime{ get; }
		double ExpireTime{ get; }
		ImmutableRewardModel Reward{ get; }
		bool IsNew{ get; }
		bool IsOpen();
		
	}
	
}
