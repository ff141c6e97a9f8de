namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Utils;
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

        public IEnumerator Flash()
        {
            return Routine2.Wait(0.2f);
        }

        public IEnumerator FlashMax()
        {
            return Routine2.Wait(0.4f);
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
