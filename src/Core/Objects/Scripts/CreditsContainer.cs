using System.Collections.Generic;
using UnityEngine;

namespace Core.Objects.Scripts
{
    /// <summary>
    /// The credits, one block per heading. Each block's heading is an Ink variable (see
    /// CreditsInkStrings) and its names are shown as written.
    /// </summary>
    [CreateAssetMenu(fileName = "Credits", menuName = "Credits/Credits Container")]
    public class CreditsContainer : ScriptableObject
    {
        [System.Serializable]
        public class CreditBlock
        {
            public string InkTitle;
            public List<string> Individuals = new List<string>();
            public bool OverrideUppercaseForIndividuals;
            /// <summary>
            /// A custom divider sprite, else the basic divider when BasicDivider is set, else none.
            /// </summary>
            public Sprite Divider;
            public bool BasicDivider;
        }

        public CreditBlockScript BlockPrefab;
        public List<CreditBlock> Blocks = new List<CreditBlock>();

        /// <summary>
        /// Adds every block under content, in order.
        /// </summary>
        public void InstantAllBlocks(RectTransform content)
        {
            foreach (var block in Blocks)
            {
                CreditBlockScript blockScript = Instantiate(BlockPrefab, content);
                blockScript.VarTitleString.SetInkVariableName(block.InkTitle);
                foreach (var individual in block.Individuals)
                {
                    blockScript.CreateIndividuals(individual, block.OverrideUppercaseForIndividuals);
                }

                if (block.Divider != null)
                {
                    blockScript.SetDivider(block.Divider);
                }
                else if (block.BasicDivider)
                {
                    blockScript.SetBasicDivider();
                }
                blockScript.gameObject.SetActive(true);
            }
        }
    }
}
