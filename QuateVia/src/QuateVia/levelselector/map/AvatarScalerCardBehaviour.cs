using QuateVia.avatar;
using QuateVia.ingame;
using QuateVia.sound;
using UnityEngine;

namespace QuateVia.levelselector.map
{
    /// <summary>
    /// Temporarily scales the dominating body part of the player's avatar (head, body, hand, foot)
    /// </summary>
    public class AvatarScalerCardBehaviour : BaseMapCardBehaviour
    {
        public AudioClip growSound;

        /// <summary>
        /// The body part that will be scaled in size
        /// </summary>
        public AvatarBodyPart targetBodyPart;

        /// <summary>
        /// Scale multiplier. e.g. setting (2, 2, 2) will increase the avatar's biggest body part by 2x for each coordinate
        /// </summary>
        public Vector3 targetScaleMul = new Vector3(2,2,2);

        /// <summary>
        /// How long the scaling effect lasts
        /// </summary>
        public float durationInMinutes = 0.5f;

        /// <summary>
        /// How long the avatar takes to resize itself into <see cref="targetScaleMul"/>
        /// </summary>
        public float transitionDuration = 1.5f;

        /// <inheritdoc />
        public override bool CanUse()
        {
            // Only one scaler can be active at a time. Any TimedAvatarScaler in the scene blocks a
            // new use.
            return !Object.FindObjectOfType<TimedAvatarScaler>();
        }

        /// <inheritdoc />
        public override bool Use()
        {
            bool result = CanUse();
            if (result)
            {
                // Added to the Game object rather than to the card, so the scaling continues even
                // if the card's object goes away.
                TimedAvatarScaler scaler = Game.Instance.gameObject.AddComponent<TimedAvatarScaler>();
                // The duration is given in minutes. The transition time is passed through as
                // transitionDuration.
                scaler.StartScaler(targetScaleMul, durationInMinutes, targetBodyPart, transitionDuration);
                SoundEngine.Instance.Play(growSound);
            }
            return result;
        }
    }
}
