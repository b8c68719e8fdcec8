/*
 * Declares an abstract HUD base nested in the shared view class, adding no members to
 * DialogueHudBase.
 */
using UnityEngine;
using Life.Unity.Utility;
using Life.Unity.Unity;

public abstract partial class ApplicationViewMonoBehaviour : BaseMonoBehaviour
{
    public abstract class DialogueHudPlayerBase : ApplicationViewMonoBehaviour.DialogueHudBase
    {
    }
}
