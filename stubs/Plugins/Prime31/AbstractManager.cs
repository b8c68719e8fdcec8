// Stands in for Prime31's AbstractManager: the MonoBehaviour base of the plugins' event managers.
// On a device the native side answers a manager by sending it a message by name, between frames;
// here the stand-ins answer the same way, and Press sends the message of a pressed dialog button.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
        /// <summary>The messages the native dialogs send when one of their buttons is pressed:
        /// Etcetera's alert and the native prompt of NativeUtilsAndroidManager.</summary>
        private static readonly string[] buttonMessages = { "alertButtonClicked", "promptButtonClicked" };

        /// <summary>Presses a button of the native dialog that is up, as the device's user would:
        /// every live manager that takes a button message gets the button's label. Returns the
        /// number of objects the message was sent to.</summary>
        public static int Press(string button)
        {
            List<GameObject> targets = new List<GameObject>();
            foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(AbstractManager)))
            {
                GameObject target = ((AbstractManager)found).gameObject;
                if (!targets.Contains(target)) targets.Add(target);
            }
            foreach (GameObject target in targets)
                foreach (string message in buttonMessages)
                    target.SendMessage(message, button, SendMessageOptions.DontRequireReceiver);
            return targets.Count;
        }

        /// <summary>Answers the native text prompt that is up, as the device's user would: with a
        /// text (the device's promptFinishedWithText) or, for null, its cancel (promptCancelled).
        /// Returns false when no prompt is up.</summary>
        public static bool Prompt(string text)
        {
            foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(AbstractManager)))
            {
                AbstractManager manager = (AbstractManager)found;
                if (!manager.WaitsForText()) continue;
                manager.gameObject.SendMessage(text == null ? "promptCancelled" : "promptFinishedWithText", text ?? "", SendMessageOptions.DontRequireReceiver);
                return true;
            }
            return false;
        }

        /// <summary>Whether a native text prompt of this manager is up.</summary>
        protected virtual bool WaitsForText()
        {
            return false;
        }

        /// <summary>Delivers an answer of the native side on a later frame, as the device's
        /// messages arrive; a manager destroyed before then gets nothing.</summary>
        public void Answer(Action message)
        {
            StartCoroutine(AnswerLater(message));
        }

        private static IEnumerator AnswerLater(Action message)
        {
            yield return null;
            message();
        }
    }
}
