// Replacement for the DigitalRuby.Tween library: a float tween advanced each frame.
using UnityEngine;

namespace DigitalRuby.Tween {
    public interface ITween<T> {
        T CurrentValue { get; }
        float CurrentProgress { get; }
    }

    public class FloatTween : ITween<float> {
        public float CurrentValue { get; set; }
        public float CurrentProgress { get; set; }
    }

    public static class TweenScaleFunctions {
        public static float CubicEaseInOut(float p) => p < 0.5f ? 4f * p * p * p : 1f - (float) Math.Pow(2f - 2f * p, 3) / 2f;
    }

    public static class TweenExtensions {
        static Dictionary<object, FloatTween> running = new();

        public static ITween<float> Tween(this GameObject target, object key, float start, float end, float duration, Func<float, float> scaleFunc, Action<ITween<float>> progress, Action<ITween<float>> completion) {
            var tween = running[key] = new FloatTween();
            var time = 0f;
            void Step() {
                if (running.GetValueOrDefault(key) != tween) return;
                time = Math.Min(time + Time.deltaTime, duration);
                tween.CurrentProgress = scaleFunc(time / duration);
                tween.CurrentValue = start + (end - start) * tween.CurrentProgress;
                progress(tween);
                if (time < duration) {
                    Engine.posted.Enqueue(Step);
                } else {
                    running.Remove(key);
                    completion(tween);
                }
            }
            Engine.posted.Enqueue(Step);
            return tween;
        }
    }
}
