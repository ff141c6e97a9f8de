/*
 * Describes a clock bomb's MovieClip view. It is initialized with a count and the skill,
 * protection and penetrate types. It shows, blinks, fires and changes colour or count, and reports
 * finished rotations to an int callback.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface IClockView
	{
		MovieClip View { get; }
		int Count { get; set; }
		int NextCount { get; }
		float InitScale { get; }
		Action<int> OnCompleteRotate { get; }
		void Initialize (int initialCount, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType);

		IEnumerator Show ();
		void Hide ();
		IEnumerator Fire ();
		void SetInitScale ();
		void ChangeCountClockView(int count);
		void StartBlink();
		void Destroy ();

		void ChangeColor(SkillType skillType);
	}
}
