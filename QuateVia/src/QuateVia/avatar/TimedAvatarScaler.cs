using QuateVia.levelselector.map;
using UnityEngine;

namespace QuateVia.avatar
{
    /// <summary>
    /// Scales a body part of the avatar on the map for a time: grows it over the transition, holds it,
    /// scales it back and then removes itself. Its state is what ProtoTimedAvatarScaler saves.
    /// </summary>
    public class TimedAvatarScaler : MonoBehaviour
    {
        public float startTimeStamp;
        public float durationInMinutes;
        public Vector3 targetScaleMul;
        public AvatarBodyPart avatarBodyPart;
        public float transitionDuration;

        private Transform bodyPart;
        private Vector3 originalScale;

        public void StartScaler(Vector3 targetScaleMul, float durationInMinutes, AvatarBodyPart targetBodyPart, float transitionDuration)
        {
            this.targetScaleMul = targetScaleMul;
            this.durationInMinutes = durationInMinutes;
            avatarBodyPart = targetBodyPart;
            this.transitionDuration = transitionDuration;
            startTimeStamp = Time.time;
        }

        private void Update()
        {
            float t = Time.time - startTimeStamp;
            float end = 2 * transitionDuration + durationInMinutes * 60f;
            if (bodyPart != null || FindBodyPart())
            {
                // Grows during the first transition, holds at 1 and shrinks during the last one
                float grown = Mathf.Clamp01(Mathf.Min(t, end - t) / transitionDuration);
                bodyPart.localScale = Vector3.Lerp(originalScale, Vector3.Scale(originalScale, targetScaleMul), grown);
            }
            if (t >= end)
            {
                Destroy(this);
            }
        }

        private bool FindBodyPart()
        {
            MapScreen map = MapScreen.Instance;
            if (map == null || map.avatar == null)
            {
                return false;
            }
            foreach (Transform child in map.avatar.GetComponentsInChildren<Transform>())
            {
                if (child.name == avatarBodyPart.ToString())
                {
                    bodyPart = child;
                    originalScale = child.localScale;
                    return true;
                }
            }
            return false;
        }
    }
}
