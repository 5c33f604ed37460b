// Stands in for GoKitLite's easing functions: Penner's equations (t time, b start, c change, d duration).
namespace Prime31.GoKitLite
{
    public static class GoKitLiteEasing
    {
        public static class Linear
        {
            public static float EaseNone(float t, float b, float c, float d) { return c * t / d + b; }
        }

        public static class Quadratic
        {
            public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t + b; }
            public static float EaseOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2) + b; }
            public static float EaseInOut(float t, float b, float c, float d)
            {
                t /= d / 2;
                if (t < 1) return c / 2 * t * t + b;
                t--;
                return -c / 2 * (t * (t - 2) - 1) + b;
            }
        }

        public static class Cubic
        {
            public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t + b; }
            public static float EaseOut(float t, float b, float c, float d) { t = t / d - 1; return c * (t * t * t + 1) + b; }
            public static float EaseInOut(float t, float b, float c, float d)
            {
                t /= d / 2;
                if (t < 1) return c / 2 * t * t * t + b;
                t -= 2;
                return c / 2 * (t * t * t + 2) + b;
            }
        }
    }
}
