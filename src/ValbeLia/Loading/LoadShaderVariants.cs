/*
 * Loader step that warms up each shader variant collection in turn, one per frame, adding a
 * weighted share of CommandWeight to Progress after each.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ValbeLia.Loading
{
    [CreateAssetMenu(fileName = "LoadShaderVariants", menuName = "ValbeLia/Loader/LoadShaderVariants")]
    public class LoadShaderVariants : LoaderCommandBase
    {
        [Serializable]
        public class ShaderVCItem
        {
            public ShaderVariantCollection ShaderVC;
            [Tooltip("Relative weight for load.")]
            public float WeightMult = 1f;
        }

        public ShaderVCItem[] ShaderVCItems;

        public override IEnumerator Execute()
        {
            foreach (var item in ShaderVCItems)
            {
                item.ShaderVC.WarmUp();
                // With CommandWeight 10 and two items of WeightMult 1, each adds 5, reaching 10;
                // the total equals CommandWeight only when the multipliers average 1.
                Progress += CommandWeight / ShaderVCItems.Length * item.WeightMult;
                yield return null;
            }
        }
    }
}
