/*
 * Describes a mission with its type, group, link, reward, clear and current counts, status and
 * time window. IsInSession takes the current time as a double, and IsActive takes a mission group.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IMission
	{
		MissionType Type{ get; }
		MissionGroup Group{ get; }
		int Id{ get; }
		string Link{ get; }
		double FromTime{ get; }
		double ToTime{ get; }
		ImmutableRewardModel Reward{ get; }
		int ClearCount{ get; }
		int Count{ get; }
		MissionStatus Status{ get; }
		string Description{ get; }
		bool IsCompleteMission{ get; }
		bool IsNew{ get; } // 新規タスクか？
		bool NotificationEnabled{ get; }
		bool IsInSession( double now );
		bool IsActive( MissionGroup groupe ); // 進行中
	}
	
}
