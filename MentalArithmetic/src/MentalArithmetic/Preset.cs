/*
 * Declares a tree of named presets, each with a description, optional child presets and an
 * arithmetic item configuration; Get returns an empty list.
 */
using System.Collections.Generic;
using Force.DeepCloner;

namespace Bellanex.MentalArithmetic
{
    namespace Preset
    {
        public class PresetItem
        {
            public string Name;
            public string Desc;
            public List<PresetItem> SubItem;
            public ArithItem Arith;
        }

        public class PresetItems
        {
            private static List<PresetItem> Get()
            {
                return new List<PresetItem>();
            }
        }
    }
}
