/*
 * Quest list whose items add a translated description, images and reward options to the generic
 * quest engine.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Quests : QuestsEngine<Quests.ItemAddon> {
    [Serializable]
    public class ItemAddon : QuestsEngineItem {
        // Specific

        [prefix_translation_key("quests_")] public TranslatedString descr;

        public Sprite recompense_money;
        public Sprite illustration;
        public string complement;

        // default = true
        public bool remiseAZero = true;
        public int i_ennemy = -1;

        virtual public RouletteShop.ItemConfig itemConfig {
            get { return (null); }
        }

        /// <summary>
        /// expected replaces %1$d and complement replaces %2$d, so "Kill %1$d" with 5 reads "Kill
        /// 5".
        /// </summary>
        virtual public string title(int expected) {
            return descr.str.Replace("%1$d", expected.ToString()).Replace("%2$d", complement);
        }
    }
}
