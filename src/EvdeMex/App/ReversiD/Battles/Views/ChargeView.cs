namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Presentations;
    using EvdeMex.App.ReversiD.Utils;
    using UnityEngine;
    using pumpkin.display;
    using pumpkin.text;

    /// <summary>
    /// チャージ表示
    /// The charge of a charge skill shown on its backstage piece: its value, flashing when it
    /// grows and more when it is full.
    /// </summary>
    public class ChargeView : DisplayObjectContainer
    {
        private readonly TextField _value;

        public ChargeView()
        {
            name = "chargeView";
            _value = new TextField();
            _value.name = "value";
            addChild(_value);
            visible = false;
        }

        public string SkillUqId { get; private set; }
        public string SkillId { get; private set; }
        public float ChargedValue { get; set; }
        public bool IsMax { get; set; }

        public void Initialize(string skillUqId, string skillId, DisplayObjectContainer container)
        {
            SkillUqId = skillUqId;
            SkillId = skillId;
            ChargedValue = 0;
            IsMax = false;
            if (container != null)
            {
                container.addChild(this);
            }
        }

        /// <summary>
        /// The charge grew: a flash of light over it.
        /// </summary>
        public IEnumerator Flash()
        {
            var request = AssetBundleUtils.LoadBattleParticle("EFFECT_ICON_FLASH");
            while (request.keepWaiting)
            {
                yield return null;
            }
            var go = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 16, 2f);
            OverlayParticlesCamera.AddGameObject(go, this);
        }

        /// <summary>
        /// The charge is full: the flash, and the value swells.
        /// </summary>
        public IEnumerator FlashMax()
        {
            return Routine2.Parallel(Flash(), BasicAnimation.ZoomUp(this, 1f, 1f, 1.3f, 0.2f, 0.4f));
        }

        public void ShowValue()
        {
            _value.text = IsMax ? "MAX" : ChargedValue.ToString("0.#");
            visible = true;
        }

        public void ShowValue_OnCharge()
        {
            ShowValue();
        }

        public void HideValue()
        {
            HideValue_Immediately();
        }

        public void HideValue_Immediately()
        {
            visible = false;
        }
    }
}
