/*
 * Component holding three public LevelStar references; it defines no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Events;
using BRIREVAN.Campaigns;

namespace BRIREVAN.Levels
{
    public class LevelBadge : BehaviourBase
    {
        public LevelStar star1;
        public LevelStar star2;
        public LevelStar star3;

        
    }
}
