/*
 * Builds a floating battle number for one HP change, which can carry a skill-name label and an
 * expression row under the figure, and then flies into an HP bar. Initialize builds the value
 * record and number display, parks them at zero scale and adds the object to the content layer.
 * Show zooms them in, and the protection and type-change calls adjust the record. PoisonToHeal and
 * HealToPoison flip in a new figure, and GoToHPBar hands the display to the bar, which destroys it
 * on arrival. Sleep detaches it for reuse by a later Initialize, while Destroy frees everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.events;

using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using EvdeMex.App.ReversiD.Views;

using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class DamageDisplay : FloatingObject2D, IDamageDisplay, ICalculatableDisplay
	{
		/// <summary>
		/// The figure currently shown. RecreateNumberDisplay replaces it, so references taken
		/// earlier can go stale.
		/// </summary>
		public BitmapFontDisplay		NumDisp					{ get; protected set; }
		public HP_ModifierType			Type					{ get { return DmgVO.Type; } }
		public SyncLocation2D			Sync					{ get; set; }
		public float					Value_base				{ get { return DmgVO.Value_base; } }
		/// <summary>
		/// A struct, so every edit below copies it, changes the copy and assigns it back. Editing a
		/// field of the property directly would not compile.
		/// </summary>
		public HP_DamagePresentationVO	DmgVO					{ get; protected set; }
		protected virtual int			PrimaryDispSize			{ get { return 90; } }
		public bool						IsGone					{ get; protected set; }
		public bool						HasLabel				{ get { return _label != null; } }
		public bool						IsLabelShow				{ get; protected set; }

		/// <summary>
		/// Per-instance cache of number displays by style, so an instance reused through Sleep and
		/// Initialize keeps the figure it made for a style instead of building a new one each time.
		/// </summary>
		private Dictionary<NumberStyle, BitmapFontDisplay> _styleCache = new Dictionary<NumberStyle, BitmapFontDisplay>();

		protected HpBar						_dest;

		//--------------------------------------------------
		//	Label of SKILL-NAME
		//--------------------------------------------------
		protected DisplayObject				_label;
		private DisplayObjectContainer 		expressionContainer;
		protected DisplayObjectContainer	_container;
		protected bool						_isShow;

		private Routine2					labelTween;

		public DamageDisplay() : base( null ) {}
		public DamageDisplay( GameObject cell, NumberStyle style, HP_ModifierType type, float value, HpBar dest, Rect? range = null ) : base( range )
		{
			Initialize( cell, style, type, value, dest, range );
		}


		/// <summary>
		/// Can run again on an existing instance. The cached branch resets both scales to 1 and
		/// rewrites Num, because the display still holds the values from its previous use.
		/// </summary>
		public void Initialize( GameObject cell, NumberStyle style, HP_ModifierType type, float value, HpBar dest, Rect? range )
		{
			Initialize( range );

			// Without a cell there is no SyncLocation2D, so nothing keeps the display tracking a
			// board position.
			if( cell != null )
			{
				Sync = cell.AddComponent<SyncLocation2D>();
				Sync.Display = this;
			}

			// The value is rounded once here. For example, 12.6 is stored as 13, and Value_final
			// starts equal to the base.
			DmgVO	= HP_DamagePresentationVO.Create( type, STMath.RoundToInt( value ) );


			_dest = dest;
			// The six-character GUID fragment only keeps names of same-typed displays apart for
			// inspection.
			name = string.Format( "DamageDisplay[{0}/{1}]", type, Guid.NewGuid().ToString().Substring( 0, 6 ) );

			_container = new DisplayObjectContainer();
			addChild( _container );

			// A zero value gets no figure and no expression row, so NumDisp and _expPresentation
			// stay unset and Calc returns an empty routine.
			if( Value_base != 0 )
			{
				if( !_styleCache.ContainsKey(style) )
				{
					NumDisp = CreateBasicATK( style, Value_base, PrimaryDispSize );
					_styleCache[style] = NumDisp;
				}
				else
				{
					NumDisp = _styleCache[style];
					NumDisp.scaleX = NumDisp.scaleY = 1.0f;
					scaleX = scaleY = 1.0f;

					NumDisp.Num = STMath.RoundToInt( Value_base );
				}

				/* expression 設定 */
				NumDisp.y		= DMGNUM_DEFAULT_Y;
				// Starts at zero scale so that Show can zoom it from 0 to 1.
				NumDisp.scaleX	= NumDisp.scaleY	= 0.0f;
				expressionContainer = new DisplayObjectContainer();
				// The expression row sits one primary font size below the figure. For example, 30
				// + 90 = 120 with the default size.
				expressionContainer.y = NumDisp.y + PrimaryDispSize;
				_container.addChild( expressionContainer );
				_container.addChild( NumDisp );

				_expPresentation = new ExpressionPresentation( this, expressionContainer );
			}

			StartFloating();
			_isShow = false;
			IsGone = false;

			this.AddToDisplayList( true, Layer.CONTENT );
		}

		public virtual void SetPosition( float x, float y )
		{
			_container.x = x;
			_container.y = y;
		}

		/// <summary>
		/// Protection factors multiply, so two calls with 0.5 leave 0.25, which
		/// Value_WithProtection then applies to the base value.
		/// </summary>
		protected void ChangeProtectionVaue( float protection )
		{
			var hp_dmgVO = DmgVO;
			hp_dmgVO.Value_Protection *= protection;
			DmgVO = hp_dmgVO;
		}

		protected void ChangeProtectionVaue_For_Undead_Convert( float protection_for_undead_convert )
		{
			var hp_dmgVO = DmgVO;
			hp_dmgVO.Value_Protection_For_Undead_Convert *= protection_for_undead_convert;
			DmgVO = hp_dmgVO;
		}

		/// <summary>
		/// Turning into POISON moves the undead-conversion factor into the normal protection slot
		/// and clears it to 1. Turning into HEAL drops both factors to 1, so a heal is never
		/// reduced.
		/// </summary>
		protected void ChangeType( HP_ModifierType newType ) {
			var hp_dmgVO = DmgVO;
			hp_dmgVO.Type = newType;
			if( newType == HP_ModifierType.POISON )
			{
				hp_dmgVO.Value_Protection = hp_dmgVO.Value_Protection_For_Undead_Convert;
				hp_dmgVO.Value_Protection_For_Undead_Convert = 1.0f;
			}
			if( newType == HP_ModifierType.HEAL )
			{
				hp_dmgVO.Value_Protection = 1.0f;
				hp_dmgVO.Value_Protection_For_Undead_Convert = 1.0f;
			}
			DmgVO = hp_dmgVO;
		}

		/// <summary>
		/// Lazy delays the type change until the routine runs. A display that is not POISON at
		/// construction yields an empty routine and stays as it is.
		/// </summary>
		public IEnumerator PoisonToHeal()
		{
			return 
				Type == HP_ModifierType.POISON?
					Routine2.Lazy(() => {
						// dmgVOの値変化
						ChangeType( HP_ModifierType.HEAL );

						return Routine2.Serial(
							UndeadExchangeSmoke.Create( this ),
							RecreateNumberDisplay()
						);
					}):
					Routine2.Empty();
		}

		public IEnumerator HealToPoison()
		{
			return 
				Type == HP_ModifierType.HEAL?
					Routine2.Lazy(() => {
						// dmgVOの値変化
						ChangeType( HP_ModifierType.POISON );

						return Routine2.Serial(
							UndeadExchangeSmoke.Create( this ),
							RecreateNumberDisplay()
						);
					}):
					Routine2.Empty();
		}

		/// <summary>
		/// The new figure is built from Value_final and the style for the new type, and it stays
		/// hidden until the flip swaps it in.
		/// </summary>
		protected IEnumerator RecreateNumberDisplay()
		{
			BitmapFontDisplay newDmgNum = CreateBasicATK( CommonDefinition.HPModifierToStyle( Type ), DmgVO.Value_final, PrimaryDispSize );
			newDmgNum.y = DMGNUM_DEFAULT_Y;
			newDmgNum.visible = false;
			_container.addChild( newDmgNum );
			
			bool changed = false;

			float numY = newDmgNum.y;
			float numH = newDmgNum.height;
			
			return Routine2.Parallel(
				Routine2.Func(() =>
				{
					AudioManager.PlayAudioEvent( "sfx_btl039" );
				}),
				HideLabel(),
				Tween.Create( Mathf.PI * 2, 0.0f, 0.6f, 0.0f, Easing.easeInOutQuad ).OnUpdate( v => {
					if( !changed && v <= Mathf.PI * 3 / 2 )
					{
						changed = true;
						if( NumDisp != null )
						{
							if( _styleCache != null )
							{
								// The outgoing figure is also removed from the style cache so that
								// a later Destroy does not destroy it a second time.
								var cached = _styleCache.FirstOrDefault( kvp => kvp.Value == NumDisp );
								if( cached.Value != null )
									_styleCache.Remove( cached.Key );
							}
							NumDisp.Destroy();
							NumDisp = null;
						}
						NumDisp = newDmgNum;
						NumDisp.visible = true;
					}
					if( NumDisp == null )
						return;

					float a = Mathf.Cos( v );
					NumDisp.scaleY = a;
					NumDisp.y = numY + ( 1.0f - a ) * numH / 2;
				} ).ToRoutine()
				);
		}
		protected IEnumerator SetVisibleFlag( bool value ) { _isShow = value; yield return null; }

		public override IEnumerator Show()
		{
			// Lazy reads _isShow when the routine runs, so a display that is already shown plays
			// nothing again. Reset first returns the alpha to 1 and the scales to 0 before the
			// zoom.
			return Routine2.Lazy( () =>
				_isShow? Routine2.Empty():
				Routine2.Parallel(
					Routine2.Func( Reset ),
					SetVisibleFlag( true ),
					Show_Label(),
					BasicAnimation.ZoomUp( NumDisp, 0.0f, 1.0f, 1.2f, 0.3f, 0.4f )
				) );
		}

		public override IEnumerator Hide()
		{
			// Both flags clear at once while the alpha takes 0.4 s to fade out.
			return Routine2.Parallel(
				Tween.Create( 1.0f, 0.0f, 0.4f, 0.0f, Easing.easeInOutExpo ).OnUpdate( v =>
				{
					alpha = v;
				} ).ToRoutine(),
				SetVisibleFlag( false ),
				SetLabelVisibleFlag( false )
			);
		}


		public void Reset()
		{
			alpha = 1.0f;
			if( NumDisp != null )
				NumDisp.scaleX = NumDisp.scaleY = 0.0f;
			if( HasLabel )
				_label.scaleX = _label.scaleY = 0.0f;
		}

		/// <summary>
		/// Destroys every cached figure, including NumDisp when it came from the cache, and then
		/// the SyncLocation2D component, before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			RemoveLabel();
			UnityEngine.Object.Destroy( Sync );
			if( _styleCache != null ) {
				_styleCache.ToList().ForEach(kvp =>
				{
					kvp.Value.Destroy();
				});
				_styleCache = null;
			}
			if( _expPresentation != null )
			{
				_expPresentation.Reset();
				_expPresentation = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// Unlike Destroy, this keeps the caches and the sync component and only detaches and
		/// rezeroes, so Initialize can reuse the object.
		/// </summary>
		public virtual void Sleep()
		{
			RemoveLabel();
			if (_expPresentation != null)
			{
				_expPresentation.Reset();
			}

			this.RemoveFromDisplayList();
			Reset();
		}


		#region LABEL
		/// <summary>
		/// The label must be a DisplayObjectContainer, and it starts at zero scale until Show_Label
		/// zooms it in.
		/// </summary>
		public virtual void AddLabel( IDisplay label, string labelName )
		{
			RemoveLabel();

			_label = label as DisplayObjectContainer;
			_label.name = labelName;
			_label.scaleX = _label.scaleY = 0;
			_container.addChild( _label );
		}

		/// <summary>
		/// Any running label tween is stopped first so that it cannot keep writing to a detached
		/// label.
		/// </summary>
		public void RemoveLabel()
		{
			if( labelTween != null )
			{
				labelTween.Stop();
			}
			_label.RemoveFromDisplayList();
			var skillName = _label as SkillNameDisplay;
			if( skillName != null )
			{
				skillName.Destroy();
			}
			_label = null;
		}

		protected IEnumerator SetLabelVisibleFlag( bool value ) { IsLabelShow = value; yield return null; }
		public IEnumerator Show_Label()
		{
			return Routine2.Lazy( () =>
			{
				if( !HasLabel )
					return Routine2.Empty();

				if( IsLabelShow )
					return Routine2.Empty();

				if( labelTween != null )
				{
					labelTween.Stop();
				}
				// Stored in labelTween so that a later HideLabel or RemoveLabel can stop it
				// partway.
				labelTween = Routine2.Parallel(
					SetLabelVisibleFlag( true ),
					Routine2.Func( () =>
					{
						_label.alpha = 1.0f;
						_label.scaleX = _label.scaleY = 0.0f;
					} ),
					BasicAnimation.ZoomUp( _label, 0.0f, 1.0f, 1.2f, 0.3f, 0.4f )
				);

				return labelTween;
			} );
		}

		public IEnumerator HideLabel()
		{
			return Routine2.Lazy( () =>
			{
				if( !HasLabel )
					return Routine2.Empty();

				if( !IsLabelShow )
					return Routine2.Empty();

				if( labelTween != null )
				{
					labelTween.Stop();
				}
				// Fades from the label's current alpha rather than from 1, so a hide that cuts
				// into a zoom does not jump.
				labelTween = Tween.Create( _label.alpha, 0.0f, 0.4f, 0.0f, Easing.easeInOutExpo ).OnStart( () => IsLabelShow = false ).OnUpdate( v => _label.alpha = v ).ToRoutine();

				return labelTween;
			} );
		}
		#endregion


		private const int DMGNUM_DEFAULT_Y = 30;


		#region ProtectionEvent

		public virtual void AddProtection( float protection )
		{
			ChangeProtectionVaue( protection );
		}

		public virtual void AddProtection_For_Undead_Convert( float protection_for_undead_convert )
		{
			ChangeProtectionVaue_For_Undead_Convert( protection_for_undead_convert );
		}

		#endregion

		#region GoToHpBar
		/// <summary>
		/// Runs at most once per instance. IsGone is set before the NONE check, so a NONE display
		/// is also marked gone without moving.
		/// </summary>
		public virtual IEnumerator GoToHPBar( int turnCount, float delay = 0.0f, int count = 0 )
		{
			if( IsGone )
				return Routine2.Empty();

			IsGone = true;

			if( Type == HP_ModifierType.NONE )
				return Routine2.Empty();

			var hp_dmgVO = DmgVO;
			// The count is written into the record before the lambda captures DmgVO, so the flight
			// behaviour receives it.
			hp_dmgVO.Count = count;
			DmgVO = hp_dmgVO;

			return Routine2.Lazy( () => Routine2.Parallel(
				Routine2.Func( () =>
				{
					_dest.ResetTotalDispTimer();
					StopFloating();

					alpha = 1.0f;
				} ),
				HideLabel(),
				new GotoHPBarBehaviour( _dest, this ).Behave( delay, turnCount, DmgVO, () => UnityEngine.Object.Destroy( Sync ), ReachedHPBar )
			) ).EndTime( 0.5f );
		}
		protected virtual void ReachedHPBar()
		{
			Destroy();
		}
		#endregion



		internal static BitmapFontDisplay CreateBasicATK( NumberStyle style, float value, int size )
		{
			var disp = BitmapFontDisplay.Create( style, Align.CENTER, 0.9f );
			disp.Size = size;
			disp.Num = STMath.RoundToInt( value );
			disp.name = "ATK";
			return disp;
		}

		/* expression */
		public bool IsCalcurating { get { return _expPresentation.IsCalcurating; } }

		protected ICalculatable _expPresentation;

		public virtual IEnumerator Calc( int forceFinalValue = -1 ) { return _expPresentation == null ? Routine2.Empty() : _expPresentation.Calc( forceFinalValue ); }

		public bool HasExpression( ExpressionType exprType )
		{
			return _expPresentation.HasExpression( exprType );
		}

		public IExpressionDisplay GetExpression( ExpressionType exprType )
		{
			return _expPresentation.GetExpression( exprType );
		}

		public IExpressionDisplay AddExpression( ExpressionType exprType )
		{
			return _expPresentation.AddExpression( exprType );
		}

		public void UpdateValue( int finalValue )
		{
			var hp_dmgVO = DmgVO;
			hp_dmgVO.Value_base = finalValue;
			hp_dmgVO.Value_final = finalValue;
			DmgVO = hp_dmgVO;
		}
	}

	public struct HP_DamagePresentationVO
	{
		public HP_ModifierType	Type;
		public int				Value_base;
		public int				Value_final;
		public float			Enhance;
		public float			Value_Protection;
		public float			Value_Protection_For_Undead_Convert;

		public int				Count;

		public static HP_DamagePresentationVO Create( HP_ModifierType type, int value_base, float value_protection=1.0f, float value_protection_for_undead=1.0f, int count = -1, float enhance = 1.0f )
		{
			return new HP_DamagePresentationVO(){
				Type						= type,
				Value_base					= value_base,
				Value_final					= value_base,
				Value_Protection 			= value_protection,
				Value_Protection_For_Undead_Convert 		= value_protection_for_undead,
				Count 						= count,
				Enhance						= enhance
			};
		}

		public bool HasProtection							{ get { return this.Value_Protection != 1.0f; } }
		/// <summary>
		/// Rounded and clamped to 0..Value_base. With base 100 and protection 0.25 this gives 25,
		/// and protection 1.5 still gives 100.
		/// </summary>
		public int Value_WithProtection						{ get { return Mathf.Clamp( STMath.RoundToInt( Value_base * Value_Protection ), 0, Value_base ); } }
		public int ValueFinal_WithProtection				{ get { return Mathf.Clamp( STMath.RoundToInt( Value_final * Value_Protection ), 0, Value_final ); } }
		/// <summary>
		/// Amount the protection removed. With base 100 and protection 0.25 this is 75.
		/// </summary>
		public int Value_ReducedByProtection				{ get { return Value_base - this.Value_WithProtection; } }
	}
}
