/*
 * Serializable label and untyped value paired with a StatusIndicatorCondition. ToString prints all
 * three, formatting Value with its own ToString and showing a null as empty quotes.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class StatusIndicatorItem
    {
        public string Label { get; set; }
        public object Value { get; set; }
        public StatusIndicatorCondition Condition { get; set; }

        public override string ToString() => $"<{nameof(StatusIndicatorItem)} {nameof(Label)}='{Label}', {nameof(Value)}='{Value}', {nameof(Condition)}='{Condition}'>";
    }
}
