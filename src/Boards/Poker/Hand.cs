/*
 * Holds the result of evaluating a poker hand: the kind in Id, the owning player's Id and the
 * cards that make up the hand. It also resolves the hand kind to a localization key by name.
 */
using System.Collections.Generic;
using BRIREVAN.Localization;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Boards.Poker {
    public class Hand {
        //--------------------------------
        // Constants
        //--------------------------------
        public const int handSize = 5;

        //--------------------------------
        // Properties
        //--------------------------------
        public List<TokenSerializer> Cards { get; set; }
        public PokerHand Id { get; set; }
        public string Owner { get; set; }
        public LocalizationKey LocalizationKey {
            get { return GetLocalizationKey(); }
        }

        //--------------------------------
        // Protected
        //--------------------------------
        virtual protected LocalizationKey GetLocalizationKey() {
            Log.Debug($"Hand.GetLocalizationKey()");
            LocalizationKey localizationKey = LocalizationKey.None;
            // Matches by enum name, so PokerHand.Flush maps to LocalizationKey.Flush when such a
            // member exists. Otherwise LocalizationKey.None is returned and a warning is logged.
            string handId = Id.ToString();
            if (System.Enum.IsDefined(typeof(LocalizationKey), handId)) {
                localizationKey = (LocalizationKey)System.Enum.Parse(typeof(LocalizationKey), handId);
                Log.Debug($"Hand.GetLocalizationKey() found handId={handId}");
            } 
            else {
                Log.Warning($"Hand.GetLocalizationKey() no key found for handId={handId}");
            }
            return localizationKey;
        }

        public override string ToString() {
            return $"{base.ToString()}, Id={Id}, Cards.Count={Cards.Count}, Owner={Owner}";
        }
    }
}
