/*
 * Shows one piece of system information in the attached GUIText: an averaged frame rate, the
 * system or graphics memory size, or the managed heap size. OnGUI counts down UpdateInterval while
 * summing frame-rate samples. It writes the text once the countdown reaches zero.
 */
using UnityEngine;
using System.Globalization;

public partial class LifeViewMonoBehaviour
{
    public abstract class DebugSystemInformationBase : MonoBehaviour
    {
        #region Members

        public float UpdateInterval = 0.5F;
        public SystemInformationItem InformationItem;

        private float accumulatedFps;
        private int frameCount;
        private float remainingInterval;

        #endregion

        #region Methods

        private void Start()
        {
            this.remainingInterval = this.UpdateInterval;
        }

        /// <summary>
        /// These counters advance once per OnGUI call, and Unity can make more than one such call
        /// per frame.
        /// </summary>
        private void OnGUI()
        {
            this.remainingInterval -= Time.deltaTime;
            // Each sample is timeScale divided by deltaTime: at timeScale 1 and 0.02 seconds, the
            // sample is 50.
            this.accumulatedFps += Time.timeScale / Time.deltaTime;
            this.frameCount += 1;

            // Only the FPS branch resets the countdown and the sums, so the other items rewrite
            // the text on every call after the first interval.
            if(this.remainingInterval <= 0.0)
            {
                switch(InformationItem)
                {
                    case SystemInformationItem.FPS:
                    {
                        //note: 
                        // this is an average from the last update in interval

                        float FPSa = (float)this.accumulatedFps / (float)this.frameCount;
                        string format = string.Format(NumberFormatInfo.InvariantInfo, Text2.Messages2.Vw(), FPSa);

                        this.guiText.text = format;

                        //Color
                        if(FPSa < 30)
                        {
                            // Below 10 the text turns red, from 10 to under 30 it turns yellow,
                            // and at 30 or more it turns green.
                            this.guiText.material.color = (FPSa < 10) ? Color.red : Color.yellow;
                        }
                        else
                        {
                            this.guiText.material.color = Color.green;
                        }

                        this.remainingInterval = this.UpdateInterval;
                        this.accumulatedFps = 0.0F;
                        this.frameCount = 0;
                    }
                    break;

                    case SystemInformationItem.SystemMemorySize:
                    guiText.text = string.Format(Text2.Messages2.VX(), SystemInfo.systemMemorySize);
                    break;

                    case SystemInformationItem.GraphicsMemorySize:
                    guiText.text = string.Format(Text2.Messages2.VX(), SystemInfo.graphicsMemorySize);
                    break;

                    case SystemInformationItem.SystemMemory:
                    // GetTotalMemory(false) reports managed heap bytes without forcing a
                    // collection first.
                    string memory = FormatMemorySize(System.GC.GetTotalMemory(false));
                    this.guiText.text = memory;
                    break;
                }
            }
        }

        /// <summary>
        /// Divides by 1024 while the value is at least 1024 and a larger unit remains; four units
        /// allow at most three divisions, so 3,145,728 becomes 3 with the third unit.
        /// </summary>
        private static string FormatMemorySize(double num)
        {
            string[] units = new[] { Text2.Messages2.SI(), Text2.Messages2.Si(), Text2.Messages2.K(), Text2.Messages2.j() };

            int i = 0;
            for(;num >= 1024 && i + 1 < units.Length ; i++, num/=1024.0)
            {}

            return string.Format(NumberFormatInfo.InvariantInfo, Text2.Messages2.SJ(), num , units[i]);
        }

        #endregion, methods

        #region inner types

        public enum SystemInformationItem
        {
            FPS,
            SystemMemorySize,
            GraphicsMemorySize,
            SystemMemory
        }

        #endregion
    }
}
