/*
 * Global display settings. DisplayMetrics reads screen size and density, from the Android window
 * manager through Java calls on Android and from Screen elsewhere. The static methods turn those
 * pixel sizes into a physical diagonal, an orthographic camera size and a graphic quality step
 * chosen from qualitySettings. Screen sizes are measured in steps of 480 by 320 pixels and quality
 * values in steps of QualityStep, while the performance and memory levels and the isometric
 * transform are plain settable properties.
 */
using Algorithms;
using App.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Messages2 = Text2.Messages2;

namespace Life.Unity.Application
{
    [Obfuscation(Exclude = true)]
    public static class UnityConfig
    {
        public enum MemoryLevel
        {
            Level0,
            Level1,
            Level2,
            Level3
        }

        public enum PerformanceLevel
        {
            Level0,
            Level1,
            Level2,
            Level3
        }

        public static ViewportTransform IsometricTransform
        {
            get;
            set;
        }

        /// <summary>
        /// Divides the diagonal in pixels by DensityDPI. For example, 1920 by 1080 at 440 dpi gives
        /// sqrt(3,686,400 + 1,166,400) ≈ 2203 pixels, about 5.0 inches. A DensityDPI of 0 makes the
        /// float division give infinity.
        /// </summary>
        public static float GetPhysicalSizeInInch()
        {
            int width = DisplayMetrics.WidthPixels * DisplayMetrics.WidthPixels;
            int height = DisplayMetrics.HeightPixels * DisplayMetrics.HeightPixels;

            return Mathf.Sqrt(width + height) / DisplayMetrics.DensityDPI;
        }

        public const int QualityStep = 40;
        public const float ScreenWidthStep = 480f;
        public const float ScreenHeightStep = 320f;

        /// <summary>
        /// Defaults to 40 and 80. SetQualitySettings replaces it by reference, and the sequence
        /// must not be empty, because Min and Max on an empty int sequence throw.
        /// </summary>
        private static IEnumerable<int> qualitySettings = new List<int>(2) { QualityStep, QualityStep * 2 };
        public static void SetQualitySettings(IEnumerable<int> settings)
        {
            qualitySettings = settings;
        }

        public static int GetGraphicQuality()
        {
            var graphicSize = GetScreenQualitySize();

            // The screen size times QualityStep is cut to int and clamped into the range of the
            // settings. At 800 by 480 with the defaults, the size is 1.5 and the threshold 60, so
            // only 80 meets the predicate p >= 60.
            return Enumerables.b<int>(qualitySettings, p => p >= Mathf.Clamp((int)(graphicSize * QualityStep), qualitySettings.Min(), qualitySettings.Max()));
        }
        
        public static string GetGraphicQualitySuffix()
        {
            var quality = GetGraphicQuality();

            return string.Format(Messages2.JH(), quality);
        }

        /// <summary>
        /// Inverse of the screen step: 960 by 640 gives min(2, 2) = 2 and a size of 0.5. The height
        /// ratio is floored at 1 but the width ratio is not, so screens narrower than 480 pixels
        /// give sizes above 1.
        /// </summary>
        public static float GetOrtographicSize()
        {
            var isoStep = Mathf.Min(DisplayMetrics.WidthPixels / ScreenWidthStep, (Mathf.Max(DisplayMetrics.HeightPixels / ScreenHeightStep, 1f)));
            return 1 / isoStep;
        }

        /// <summary>
        /// Uses the same ratio as GetOrtographicSize, further capped at the largest setting divided
        /// by QualityStep. For example, 1920 by 1080 with the default settings gives min(4, 3.375,
        /// 2) = 2.
        /// </summary>
        private static float GetScreenQualitySize()
        {
            //Screenサイズを元に計算
            return Mathf.Min(DisplayMetrics.WidthPixels / ScreenWidthStep, (Mathf.Max(DisplayMetrics.HeightPixels / ScreenHeightStep, 1f)), qualitySettings.Max() / (float)QualityStep);
        }

        public static PerformanceLevel SystemPerformance { get; set; }

        public static MemoryLevel SystemMemory { get; set; }


        [Obfuscation(Exclude = true)]
        public static class DisplayMetrics
        {
            public static float Density
            {
                get;
                private set;
            }

            public static int DensityDPI
            {
                get;
                private set;
            }

            public static int HeightPixels
            {
                get;
                private set;
            }

            public static int WidthPixels
            {
                get;
                private set;
            }

            public static float ScaledDensity
            {
                get;
                private set;
            }

            public static float XDPI
            {
                get;
                private set;
            }

            public static float YDPI
            {
                get;
                private set;
            }

            /// <summary>
            /// The first access to any metric runs Refresh, so values exist before any explicit
            /// call; later calls to Refresh pick up changed screen sizes.
            /// </summary>
            static DisplayMetrics()
            {
                Refresh();
            }

            /// <summary>
            /// Outside Android, only DensityDPI and the pixel sizes come from Screen, and the other
            /// metrics are set to 0. On Android, each Java object is disposed by its using block
            /// once the metrics have been copied.
            /// </summary>
            public static void Refresh()
            {
                if (UnityEngine.Application.platform != RuntimePlatform.Android)
                {
                    Density = 0;
                    DensityDPI = (int)Screen.dpi;
                    HeightPixels = Screen.height;
                    WidthPixels = Screen.width;
                    ScaledDensity = 0;
                    XDPI = 0;
                    YDPI = 0;
                    return;
                }
                using (var activityClass = new AndroidJavaClass(Messages2.jp()))
                {
                    using (var displayMetricsClass = new AndroidJavaClass(Messages2.VP()))
                    {
                        using (var activityObject = activityClass.GetStatic<AndroidJavaObject>(Messages2.jQ()))
                        {
                            // A null activity is logged, and the metrics keep their previous values.
                            if (activityObject == null)
                            {
                                Log.Error(Messages2.Vp(), Messages2.VQ());
                                return;
                            }
                            using (var metrix = new AndroidJavaObject(Messages2.VP()))
                            {
                                using (var window = activityObject.Call<AndroidJavaObject>(Messages2.Vq()))
                                {
                                    using (var windowManager = window.Call<AndroidJavaObject>(Messages2.VR()))
                                    {
                                        // The window manager call fills metrix in place, so the
                                        // fields are read only after it returns.
                                        windowManager.Call(Messages2.Vr(), metrix);
                                        Density = metrix.Get<float>(Messages2.VS());
                                        DensityDPI = metrix.Get<int>(Messages2.Vs());
                                        HeightPixels = metrix.Get<int>(Messages2.VT());
                                        WidthPixels = metrix.Get<int>(Messages2.Vt());
                                        ScaledDensity = metrix.Get<float>(Messages2.VU());
                                        XDPI = metrix.Get<float>(Messages2.Vu());
                                        YDPI = metrix.Get<float>(Messages2.VV());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public struct ConfigEntry
        {
            public string Name;
            public int Length;
            public string Content;
        }
    }
}
