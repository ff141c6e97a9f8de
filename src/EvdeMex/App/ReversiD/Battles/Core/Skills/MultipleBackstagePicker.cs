/*
 * Wraps a BackStagePicker and repeats each target it returns a set number of times, so one pick
 * can be hit several times by the same skill. The count comes from the "absl" parameter, which
 * defaults to 2, or from the deserialized amount. Value passes its arguments straight to the inner
 * picker.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class MultipleBackstagePicker : AbstractCalcMethod
    {

        [JsonProperty]
        private readonly BackStagePicker _backStagePicker;

        [JsonProperty]
        private readonly int _absl;

        public MultipleBackstagePicker(JSONNode param)
        {
            _backStagePicker = new BackStagePicker(param);
            _absl = SkillParamParser.Parse<int>("absl", param, 2);
        }

        [JsonConstructor]
        public MultipleBackstagePicker(BackStagePicker backStagePicker, int amount)
        {
            _backStagePicker = backStagePicker;
            _absl = amount;
        }


        public override IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions)
        {
            var castInfo = _backStagePicker.Value(turnModel, skill, exceptions);
            // Each picked item is emitted _absl times in a row: picks [a, b] with _absl 2 become
            // [a, a, b, b]. A null result from the inner picker stays null, and an _absl of 0
            // gives an empty sequence.
            return castInfo?.SelectMany(t => Enumerable.Range(0, _absl).Select(i => t));
        }
    }
}
