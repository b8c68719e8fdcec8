/*
 * Nested NGUI behaviours of LifeViewMonoBehaviour cover purchase and destruction prompts,
 * localized labels, achievement progress bars, scroll-view clipping, sprite and icon widgets,
 * toggle groups, sound triggers and window listeners. The purchase prompts take an offer and an
 * optional context through Configure. AssignFacade then clones one grid row per cost summary and
 * registers each row as a child dialogue, and ReleaseChildren destroys those clones again. The
 * label, progress and multi-sprite widgets derive from RefreshableBase and redo their work when
 * ConsumeRefreshTick reports a tick, reading their localizer and settings through GetPreloader.
 * WidgetLabelBase turns localized text into label text by expanding non-breaking and color tags
 * and then applying a lettercase mode, and WidgetAchievementProgressBase feeds it progress values.
 * The window listener classes implement Activate and Deactivate2 by playing animations, toggling
 * their object, sending audio ids or running tweens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Life.Unity.Utility;
using Algorithms;
using App.Actions;
using App.Views;
using Configuration;
using Core;
using Game2;
using Handlers;
using Nodes;
using Sessions;

public partial class LifeViewMonoBehaviour
{
    // Child Class
    public abstract partial class DialoguePromptPurchaseBase : LifeViewMonoBehaviour.DialoguePromptBase, IDialoguePrompt
    {
        // Instance Setter Methods

        protected void SetItemSource(Unit o)
        {
            // Holds the offer passed to Configure; ReleaseChildren passes null here so a released
            // prompt keeps no reference to its last offer.
            itemSource = o;
        }

        // Public Methods

        public override void AssignFacade(ContactPresenter o)
        {
            // The base facade is assigned first, then rows are built, then loading is announced
            // and children are processed. The rows that GetPropertyBag appends to
            // GetChildDialogues therefore already exist when ProcessChildren runs, and prompts
            // with no content items skip row building entirely.
            base.AssignFacade(o);

            // Handle special actions
            if (null != GetContentItems())
            {
                // GetPropertyBag is virtual here, so a DialoguePromptDestructingBase instance runs
                // its override, which records the destruction deadline before calling back into
                // the row-building version below.
                GetPropertyBag();
            }

            // Render dialogue interface
            RaiseLoadStarted();

            // Configure & Activate controls
            ProcessChildren();
        }

        /// <summary>
        /// Only stores state: nothing is rendered until AssignFacade runs, so Configure (or
        /// SetSubject) has to be called first for the offer and purchaseContext to be seen while
        /// rows and the deadline are built. Passing no context leaves purchaseContext null.
        /// </summary>
        public void Configure(Unit o, QuantifiedNode p = null)
        {
            SetItemSource(o);
            purchaseContext = p;
        }

        /// <summary>
        /// The interface entry point forwards both arguments unchanged, so callers through
        /// IDialoguePrompt and direct callers of Configure end in the same state.
        /// </summary>
        void IDialoguePrompt.SetSubject(Unit offer, QuantifiedNode target) { Configure(offer, target); }

        /// <summary>
        /// Undoes GetPropertyBag. Every grid row is asked to release its own children and the
        /// cloned rows are destroyed. The hidden ItemPrefab row survives so it can be cloned again
        /// on the next AssignFacade.
        /// </summary>
        public override void ReleaseChildren()
        {
            // Clean list generation prefabs
            if (null != ItemsGrid)
            {
                // Each grid row releases its own children, and rows other than the item prefab are
                // destroyed, before the item source is cleared and the base cleans up.
                for (int i = 0; i < ItemsGrid.transform.childCount; ++i)
                {
                    UnityComponentHelper
                        .FindComponent<DialoguePromptAmountContainerBase>(
                            ItemsGrid.transform.GetChild(i),
                            true)
                        .ReleaseChildren();
                    // The template row stays under ItemsGrid; destroying it would make ItemPrefab
                    // compare equal to null, and GetPropertyBag would then build no rows on the
                    // next pass.
                    if (ItemsGrid.transform.GetChild(i).gameObject != ItemPrefab)
                    {
                        // Unity defers Object.Destroy to the end of the frame, so childCount and
                        // the child indices read by this loop do not shift while it is still
                        // running.
                        UnityEngine.Object.Destroy(ItemsGrid.transform.GetChild(i).gameObject);
                    }
                }
            }

            // Release item source
            SetItemSource(null);

            // Do Base Clean
            base.ReleaseChildren();
        }

        // Protected Methods

        protected override void NotifyFinished()
        {
            // Completion is raised only after the base finishes, mirroring the RaiseLoadStarted
            // call made in AssignFacade.
            base.NotifyFinished();
            RaiseLoadCompleted();
        }

        /// <summary>
        /// Hides the inherited GetPropertyBag with a new virtual slot that
        /// DialoguePromptDestructingBase overrides. Rows are built only when both ItemsGrid and
        /// ItemPrefab are set. The prefab is hidden first so only clones show. Each CostSummary in
        /// GetContentItems().bindings then gets an active, pixel-perfect clone named from a
        /// pre-incremented counter (item-1, item-2 and so on). That clone receives the summary's
        /// spent amount and node through SetAmount and is added to GetChildDialogues. An empty
        /// bindings list produces no rows.
        /// </summary>
        protected new virtual void GetPropertyBag()
        {
            // Load reused listing items container
            UIRepositionGrid
                itemsContainer
                    = ItemsGrid;

            // Load prefab for empty item
            GameObject
                itemPrefab
                    = ItemPrefab;

            // Procede if we have everything
            if (null != itemsContainer
                && null != itemPrefab)
            {
                // Remove prefabs from grid
                UnityUIHelper
                    .HidePrefabs(new GameObject[] { itemPrefab });

                // Index for item naming
                int index
                    = 0;
                
                // For each child create new listing item
                foreach (CostedNode.CostSummary childDialogPlan
                    in GetContentItems().bindings)
                {
                    // Create new item
                    GameObject
                        newItemObject
                            = UnityUIHelper.CreateChild(
                                ItemsGrid.gameObject,
                                itemPrefab,
                                false);

                    // Rename item object
                    newItemObject.name
                        = string.Format("item-{0}", ++index);

                    // Activate item object
                    newItemObject
                        .SetActive(true);

                    // Zoom in to correct aliasing
                    UnityUIHelper.MakePixelPerfect(
                        newItemObject.transform);

                    // Configure newItem object
                    DialoguePromptAmountContainerBase
                        newItem
                            = UnityGameObjectHelper
                                .FindComponent<DialoguePromptAmountContainerBase>(
                                    newItemObject,
                                    true);

                    // Update new item content
                    newItem.SetAmount(
                        childDialogPlan.spent,
                        childDialogPlan.GetNode());

                    // Add control to list of dialog controls
                    GetChildDialogues().Add(newItem);
                }
            }
        }
    }

    // Child Class
    public abstract class DialoguePromptDestructingBase : LifeViewMonoBehaviour.DialoguePromptPurchaseBase
    {
        // Private Variables

        private MapItem target;

        // Getter Methods

        public new MapItem GetContentItems()
        {
            // Because this method hides rather than overrides the inherited GetContentItems, calls
            // compiled inside DialoguePromptPurchaseBase still reach the inherited version, such
            // as the null check in AssignFacade and the bindings loop; only callers typed as this
            // class get the MapItem.
            return target;
        }

        // Instance Setter Methods

        private void SetTarget(MapItem o)
        {
            // The GetPropertyBag override sets target from purchaseContext as MapItem, so a
            // context of any other type, or none, leaves it null and no deadline is stored. When
            // target is set, the footprint Scale is cast to int, which drops the fraction (12.9
            // becomes 12). That number is written as DestructionDeadline through the
            // DialogueBase-typed GetPropertyBag, a different member from the hiding one declared
            // in this hierarchy, before the inherited row building runs.
            target = o;
        }

        // Protected Methods

        protected override void GetPropertyBag()
        {
            // Load target
            SetTarget(purchaseContext as MapItem);

            // Do additional stuff
            if (null != GetContentItems())
            {
                // Calculate seconds
                int
                ss
                    = (int)GetContentItems()
                             .GetFootprint()
                             .Scale;

                // Store UI parameters
                ((LifeViewMonoBehaviour.DialogueBase)this)
                    .GetPropertyBag()
                    .SetValue("DestructionDeadline", ss);
            }

            // Do base stuff
            base.GetPropertyBag();
        }
    }

    // Child Base Class
    public abstract class DialoguePromptSimpleBase
        : LifeViewMonoBehaviour.DialoguePromptBase
    {
        // Public Methods

        public override void AssignFacade(ContactPresenter o)
        {
            // Same start-up sequence as the purchase prompt minus the item rows: facade first,
            // then the load-started event, then child processing.
            base.AssignFacade(o);

            // Render interface
            RaiseLoadStarted();

            // Configure & Activate controls
            ProcessChildren();
        }

        // Protected Methods

        protected override void NotifyFinished()
        {
            // Pairs with the RaiseLoadStarted in AssignFacade so listeners see a matching
            // completion.
            base.NotifyFinished();
            RaiseLoadCompleted();
        }
    }

    // Child Class
    public abstract class WidgetLabelBase : LifeViewMonoBehaviour.RefreshableBase
    {
        // Enumerations

        public enum LabelTextType
        {
            Static,
            Default,
            Resource,
            Requirement
        }

        /// <summary>
        /// None returns text unchanged and Upper uppercases only characters outside PropertyBag
        /// brace pairs. Lower lowercases the whole string, and UCFirst capitalizes the first
        /// character and every character that follows a plain space.
        /// </summary>
        public enum LettercaseMode
        {
            None,
            Upper,
            Lower,
            UCFirst
        }

        // Public Variables

        public string I18nTag = string.Empty;

        // Behavior Code configuration

        public string BCodeOpenFormat = "<{0}>";

        /// <summary>
        /// Both formats are filled with a tag name, so with the defaults the first color tag is
        /// matched as &lt;firstcolor&gt; and &lt;/firstcolor&gt; and the non-breaking tag as
        /// &lt;nonbr&gt; and &lt;/nonbr&gt;.
        /// </summary>
        public string BCodeCloseFormat = "</{0}>";

        // Option to enable NonBreaking Code

        public bool BCodeNonBreakingEnabled = true;

        /// <summary>
        /// When an opening nonbr tag is present, ApplyNonBreaking turns the plain spaces before the
        /// closing tag into U+00A0 and removes both tags.
        /// </summary>
        public string BCodeNonBreakingTag = "nonbr";

        // Option to enable Color Code

        public bool BCodeColorEnabled = true;

        // Tags to use when handling colored text

        public string BCodeColorFirstTag = "firstcolor";

        /// <summary>
        /// The color tags and RGB values are read only once, when Init builds
        /// colorCodeReplacements, so changing them afterwards has no effect on rendering.
        /// </summary>
        public string BCodeColorSecondTag = "secondcolor";

        public string BCodeColorThirdTag = "thirdcolor";

        /// <summary>
        /// Applied in ApplyText after the non-breaking and color passes, so it sees their output.
        /// </summary>
        public LifeViewMonoBehaviour.WidgetLabelBase.LettercaseMode Lettercase;

        public LifeViewMonoBehaviour.WidgetLabelBase.LabelTextType Type;

        // Colors

        public Color32 BCodeColorFirstRGB;

        /// <summary>
        /// Only r, g and b are formatted into the color code; the alpha channel is never used.
        /// </summary>
        public Color32 BCodeColorSecondRGB;

        public Color32 BCodeColorThirdRGB;

        // Private variables

        readonly ItemBuffer<string[][]> colorCodeReplacements
            = new ItemBuffer<string[][]>();

        /// <summary>
        /// Holds values contributed through AddSource and the progress values set by
        /// WidgetAchievementProgressBase. It is combined with the preloader's bag on every render,
        /// so values placed here persist across renders.
        /// </summary>
        protected readonly PropertyBag sourceList
            = new PropertyBag(new PropertyBag[0]);

        /// <summary>
        /// A subclass may assign this before Init; Init only searches for a UILabel when it is
        /// still null.
        /// </summary>
        protected UILabel label;

        /// <summary>
        /// Cleared by Init when no UILabel can be found; Update and ApplyText then do nothing, so a
        /// label-less widget never touches label.text.
        /// </summary>
        bool isReady = true;

        protected override void Init()
        {
            // Mark base component as initialized
            base.Init();
            
            // Populate the label field
            if (null == label)
            {
                label
                    = UnityGameObjectHelper.FindComponent<UILabel>(
                        gameObject,
                        true);

                if (null == label)
                {
                    isReady = false;
                }
            }

            // Initialize Color replacements
            if (BCodeColorEnabled)
            {
                // Each entry pairs an opening replacement with a closing one. With
                // BCodeColorFirstRGB = (255, 128, 0) and default settings, <firstcolor> becomes
                // the NGUI color code [FF8000] and </firstcolor> becomes [-], which ends that
                // color.
                colorCodeReplacements.Add(
                    new string[][]
                    {
                        new string[]
                        {
                            string.Format(
                                BCodeOpenFormat,
                                BCodeColorFirstTag),
                            string.Format(
                                "[{0:X2}{1:X2}{2:X2}]", // RGB on Hex
                                BCodeColorFirstRGB.r,
                                BCodeColorFirstRGB.g,
                                BCodeColorFirstRGB.b)
                        },
                        new string[]
                        {
                            string.Format(
                                BCodeCloseFormat,
                                BCodeColorFirstTag),
                            "[-]"
                        }
                    });
                // Same pair for the second tag, using BCodeColorSecondRGB; the X2 format always
                // gives each byte two hex digits, so 7 becomes 07.
                colorCodeReplacements.Add(
                    new string[][]
                    {
                        new string[]
                        {
                            string.Format(
                                BCodeOpenFormat,
                                BCodeColorSecondTag),
                            string.Format(
                                "[{0:X2}{1:X2}{2:X2}]", // RGB on Hex
                                BCodeColorSecondRGB.r,
                                BCodeColorSecondRGB.g,
                                BCodeColorSecondRGB.b)
                        },
                        new string[]
                        {
                            string.Format(
                                BCodeCloseFormat,
                                BCodeColorSecondTag),
                            "[-]"
                    }
                });
                // Third pair; ApplyColorCodes applies all three in the order they were added here.
                colorCodeReplacements.Add(
                    new string[][] {
                        new string[] { // <thirdcolor>
                            string.Format(BCodeOpenFormat, BCodeColorThirdTag),
                            string.Format(
                                "[{0:X2}{1:X2}{2:X2}]",
                                BCodeColorThirdRGB.r, // RGB Hex
                                BCodeColorThirdRGB.g,
                                BCodeColorThirdRGB.b) },
                        new string[] { // </thirdcolor>
                            string.Format(BCodeCloseFormat, BCodeColorThirdTag),
                            "[-]" }
                    });
            }
        }

        /// <summary>
        /// Re-renders only when a label exists, the base preloader is present and a refresh tick is
        /// consumed. The conditions short-circuit, so no tick is consumed while the widget is not
        /// ready or has no preloader.
        /// </summary>
        void Update()
        {
            if (isReady
                && null != base.GetPreloader()
                && ConsumeRefreshTick())
            {
                // Unqualified, this is the GetPreloader declared below, which renders the label,
                // unlike base.GetPreloader, whose result supplies the localizer and arguments.
                GetPreloader();
            }
        }

        /// <summary>
        /// Lets the label show its text as soon as preloading finishes instead of waiting for the
        /// first refresh tick.
        /// </summary>
        protected override void HandlePreloadComplete(
            object sender,
            EventArgs e)
        {
            // Force render refresh
            GetPreloader();

            // Then reset the refresh timer
            ResetRefreshTimer();
        }

        // Public Methods

        public void AddSource(PropertyBag o)
        {
            // Merges the given bag into sourceList; the merged values show up at the next render,
            // not immediately.
            sourceList.MergeFrom(new PropertyBag[] { o });
        }

        /// <summary>
        /// Hides the base accessor with a render routine. It reads the localizer from the base
        /// preloader and builds a bag combining sourceList with the bag from the base preloader's
        /// A(). It then localizes I18nTag with those arguments and passes the result to ApplyText.
        /// </summary>
        public new void GetPreloader()
        {
            // Fix label for base i18n configuration
            Localizer
                uiLocale
                    = ((TrackerBase)base
                        .GetPreloader()
                        .a())
                        .Cache();

            // Copy base parameters
            PropertyBag
                lzArgs
                    = new PropertyBag(
                        new PropertyBag[]
                        {
                            sourceList,
                            base.GetPreloader().A()
                        });

            // Update content
            ApplyText(
                uiLocale.LocalizeWithSettings(I18nTag, lzArgs));
        }

        /// <summary>
        /// Passes run in a fixed order: non-breaking expansion, color codes, then lettercase. The
        /// old label text is kept so that, when the final text equals it, NotifyStateChanged is
        /// sent to the label's GameObject to force a redraw, since assigning an identical string
        /// alone may not trigger one.
        /// </summary>
        void ApplyText(string text)
        {
            // Without a label there is nothing to write to, so all processing is skipped.
            if (isReady)
            {
                // Optionally replace NonBreaking Spaces
                if (BCodeNonBreakingEnabled)
                {
                    // Runs before lettercase, so words joined by U+00A0 here are not capitalized
                    // by UCFirst, which only treats a plain space as a word break.
                    text
                        = ApplyNonBreaking(
                            text);
                }

                // Optionally interpret color codes
                if (BCodeColorEnabled)
                {
                    // Replaces the color tags with NGUI codes before lettercase runs; in Lower
                    // mode the hex digits are lowercased too, so [FF8000] becomes [ff8000].
                    text
                        = ApplyColorCodes(
                            text);
                }

                // Backup old text content
                string
                    oldText
                        = label.text;
                
                // Update text content
                label.text
                    = ApplyLettercase(text);
                
                // If old text was the same 
                if (0 == string.Compare(oldText, label.text))
                {
                    // We must manually force redraw
                    UnityUIHelper
                        .NotifyStateChanged(
                            label.gameObject);
                }
            }
        }

        string ApplyNonBreaking(
            string source)
        {
            // Fix Open TAG
            string
                openTag
                    = string.Format(
                        BCodeOpenFormat,
                        BCodeNonBreakingTag);

            // Ignore conversion if tags isn't included
            if (0 > source.IndexOf(openTag))
            {
                // No opening tag means nothing to convert, so the source comes back unchanged,
                // including any stray closing tags.
                return source;
            }

            // Create a buffer for the filtered content
            StringBuilder
                buffer
                    = new StringBuilder();

            // Fix Close TAG
            string
                closeTag
                    = string.Format(
                        BCodeCloseFormat,
                        BCodeNonBreakingTag);

            // Backup the local copy of split text
            string[]
                splitText
                    = source.Split(
                        new string[] { openTag },
                        StringSplitOptions.None);
            
            // Process all split strings
            foreach (string s
                in splitText)
            {
                // Buffer char-array of the string
                char[]
                    schar
                        = s.ToCharArray();

                // Find index of closing tag
                int
                    closeIndex
                        = s.IndexOf(closeTag);

                // For all chars in string
                for (int ii = 0; ii < schar.Length; ii++)
                {
                    // If closing tag exists
                    if (-1 < closeIndex)
                    {
                        // Reached close?
                        if (ii == closeIndex)
                        {
                            // Skip the rest of the close tag
                            ii += closeTag.Length - 1; // ('-1' Compensate for '++')
                            // Jumping closeTag.Length - 1 ahead lets the loop's own increment land
                            // on the first character after the tag, so no part of the tag reaches
                            // the buffer.
                            continue;
                        }

                        // Before close?
                        if (ii < closeIndex)
                        {
                            // White space? Convert!
                            if (' ' == schar[ii])
                            {
                                // Only ' ' is converted; tabs and other whitespace inside the tags
                                // are copied as they are.
                                buffer.Append('\u00A0');
                                continue;
                            }
                        }
                    }

                    // Just append
                    buffer.Append(schar[ii]);
                }
            }

            // The rebuilt string has lost every opening tag, which Split removed, and at most one
            // closing tag per piece.
            return buffer.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of each open and close tag with its NGUI code, in the order
        /// the pairs were added; text without tags comes back as an equal copy.
        /// </summary>
        string ApplyColorCodes(
            string source)
        {
            StringBuilder
                buffer
                    = new StringBuilder(source);

            foreach (string[][] replacement
                in colorCodeReplacements)
            {
                // StringBuilder.Replace rewrites every occurrence, so repeated tags of the same
                // color are all converted in one pass.
                buffer.Replace(replacement[0][0], replacement[0][1]);
                // All closing tags map to [-], which in NGUI returns to the previous color, so
                // nested colors unwind back to the outer one.
                buffer.Replace(replacement[1][0], replacement[1][1]);
            }

            return buffer.ToString();
        }
        
        /// <summary>
        /// Returns a new string; None and any undefined value fall to the default branch and return
        /// the input.
        /// </summary>
        string ApplyLettercase(string source)
        {
            switch (Lettercase)
            {
                case LifeViewMonoBehaviour.WidgetLabelBase.LettercaseMode.Upper:
                    char[] chars = source.ToCharArray();
                    // Counts how deeply the scan is inside OpenBrace/CloseBrace pairs. Characters
                    // are uppercased only at depth zero, and the brace characters themselves are
                    // never changed.
                    int isOpen = 0;
                    for (int i = 0; i < chars.Length; ++i)
                    {
                        char ch = chars[i];
                        if (ch == PropertyBag.OpenBrace)
                        {
                            ++isOpen;
                        }
                        else if (ch == PropertyBag.CloseBrace)
                        {
                            // An unmatched CloseBrace is ignored rather than driving the depth
                            // negative, so text after it is still uppercased. For example, 'ab',
                            // then an OpenBrace, 'cd', a CloseBrace and 'ef' becomes 'AB', the
                            // braces, 'cd' unchanged and 'EF'.
                            if (0 < isOpen)
                            {
                                --isOpen;
                            }
                        }
                        else if (0 == isOpen)
                        {
                            chars[i] = char.ToUpper(ch);
                        }
                    }
                    return new string(chars);

                case LifeViewMonoBehaviour.WidgetLabelBase.LettercaseMode.Lower:
                    // Lowercases the whole string with the current culture, braces and color codes
                    // included.
                    return source.ToLower();

                case LifeViewMonoBehaviour.WidgetLabelBase.LettercaseMode.UCFirst:
                    char[] sourceChars = source.ToCharArray();
                    // The length check keeps an empty string from indexing position 0, so an empty
                    // input returns an empty string.
                    if (sourceChars.Length >= 1
                        && char.IsLower(sourceChars[0]))
                    {
                        sourceChars[0] = char.ToUpper(sourceChars[0]);
                    }

                    for (int loopIndex = 1;
                        loopIndex < sourceChars.Length;
                        ++loopIndex)
                    {
                        if (' ' == sourceChars[loopIndex - 1]
                            && char.IsLower(sourceChars[loopIndex]))
                        {
                            sourceChars[loopIndex]
                                = char.ToUpper(sourceChars[loopIndex]);
                        }
                    }
                    return new string(sourceChars);

                default:
                    return source;
            }
        }
    }

    // Child Class
    public abstract class WidgetAchievementProgressBase
        : LifeViewMonoBehaviour.WidgetLabelBase
    {
        // Public Variables

        public UIProgressBar ProgressBar;

        /// <summary>
        /// Compared with the DisplayName of each achievement container while the record is being
        /// looked up.
        /// </summary>
        public string AchievementAssetName = string.Empty;

        /// <summary>
        /// Assigned to the inherited label field in Init, so the rendered text goes here; if it is
        /// unset, WidgetLabelBase searches for a UILabel itself.
        /// </summary>
        public UILabel TargetLabel;

        // Private Variables

        private long targetValue;

        /// <summary>
        /// Holds progress within the current step, measured from the previous completed step's
        /// Minimum when there is one; targetValue is measured the same way.
        /// </summary>
        private long currentValue;

        /// <summary>
        /// Cached after the first successful lookup; while it is null, UpdateProgress searches
        /// again on every call.
        /// </summary>
        private TimedRecord achievement;

        // Protected Methods

        protected override void Init()
        {
            // Must precede base.Init, because base.Init only looks up a UILabel when label is
            // still null.
            label = TargetLabel;
            base.Init();
        }

        /// <summary>
        /// Unlike WidgetLabelBase.Update, this checks neither readiness nor the preloader; it
        /// recomputes progress on each consumed tick.
        /// </summary>
        void Update()
        {
            if (ConsumeRefreshTick())
            {
                UpdateProgress();
            }
        }

        // Protected Methods

        protected override void HandlePreloadComplete(object sender, System.EventArgs e)
        {
            // Computes progress right after preloading, so the bar and label are filled before the
            // first tick.
            UpdateProgress();
            ResetRefreshTimer();
        }

        // Private Methods

        void UpdateProgress()
        {
            // Grab object manager
            ObjectContext
                obMgrs
                    = ((TrackerBase)((LifeViewMonoBehaviour.RefreshableBase)this)
                            .GetPreloader()
                            .a())
                            .Context();

            // Grab interface manager
            Localizer
                uiMgrs
                    = ((TrackerBase)((LifeViewMonoBehaviour.RefreshableBase)this)
                            .GetPreloader()
                            .a())
                            .Cache();

            // Spot loaded Achievements list
            if (null == achievement)
            {
                // Scans the context's Segments with a predicate that accepts only records whose
                // container has Category Achievement and a DisplayName equal to
                // AchievementAssetName.
                achievement
                    = Enumerables.C<TimedRecord>(
                        obMgrs.Segments(),
                        (TimedRecord entity)
                                => ((ModelEntity)entity.GetContainer()).Category == ShortcutKey.Achievement
                                    && ((RequirementNode)entity.GetContainer())
                                        .DisplayName.Equals(
                                            AchievementAssetName));
            }

            // If we had our achievement definition
            if (null != achievement
                && 0 < achievement.GetContainer().Materials().Count)
            {
                // Create list
                ICollection<GroupRecord> l
                    = achievement.GetContainer().Materials();

                // Backup base steps
                GroupRecord
                    step1 = null;

                // Backup upper steps
                GroupRecord
                    step2 = null;

                // Cache index of current step
                int
                    stepIndex
                        = 0;

                // Lookup list
                foreach (GroupRecord step
                    in l)
                {

                    // Goal didn't complete and this wasn't last step
                    if (!(step).Evaluate(obMgrs, achievement.GetLength())
                        || ++stepIndex == l.Count)
                    {
                        // Select current step
                        step1
                            = step;

                        // We're done
                        break;
                    }
                    
                    // Move to the next step
                    step2
                        = step;
                }

                // The loop above stops at the first step whose Evaluate is false, or at the last
                // step, because ++stepIndex only runs after a completed step; step2 is the step
                // completed just before it. With minimums 10, 50 and 100 and only the first met,
                // step1 is the 50 step and step2 the 10 step. The count evaluated here is the 50
                // step's own.
                long
                    value
                        = ((Query)step1).Evaluate(obMgrs, achievement.GetLength());

                // Load new values
                targetValue = ((Query)step1).Minimum;
                // Targets and counts start as absolute numbers: in the example, a target of 50 and
                // a current count of, say, 30.
                currentValue = value;

                // Do we have a second step?
                if (null != step2)
                {
                    // Subtracting the previous step's Minimum makes the bar span only the current
                    // step. In the example the target becomes 50 - 10 = 40 and the current count
                    // 30 - 10 = 20, a ratio of 0.5. While the first step is still open, step2 is
                    // null and the absolute values stay.
                    targetValue -= ((Query)step2).Minimum;
                    currentValue -= ((Query)step2).Minimum;
                }

                // Refresh label
                ApplyProgress(uiMgrs);
            }
        }

        // Refresh Methods
        
        protected void ApplyProgress(Localizer o)
        {
            // The bar is optional. Either way both values are then written to sourceList and
            // base.GetPreloader, WidgetLabelBase's render routine, re-renders I18nTag with them.
            if (null != ProgressBar)
            {
                // Avoid Division by ZERO
                if (0 == targetValue)
                {
                    // A zero target would divide by zero, so the bar is shown empty instead.
                    ProgressBar.value = 0;
                }
                else
                {
                    // Float division of the two step-relative values, so 20 over 40 gives 0.5.
                    ProgressBar.value
                        = (float)currentValue
                            / (float)targetValue;
                }
            }

            // Update UI to display current progress value
            sourceList
                .SetValue(Text2.Messages2.aCv(),
                    currentValue);

            // Update UI to display maximum progress value
            sourceList
                .SetValue(Text2.Messages2.aCW(),
                    targetValue);

            // Update label (Uses default refresh method)
            base.GetPreloader();
        }
    }

    // Child Class
    public abstract class WidgetClippedScrollViewOptimizerBase
        : MonoBehaviour
    {
        // Public Variables

        public Transform Parent;

        public bool CalculateSize = true;

        public Vector2 Tolerance = Vector2.zero;

        public float CellWidth;

        public float CellHeight;
        
        // Private Variables

        private UIPanel clipPanel;

        private List<UIDragScrollView> scrollViews;

        /// <summary>
        /// Public way to re-collect the scroll items after children under Parent change; it does
        /// the same work as OnEnable.
        /// </summary>
        public void Refresh()
        {
            Rebuild();
        }

        /// <summary>
        /// Collection is redone on every enable, so items activated while this component was
        /// disabled are picked up.
        /// </summary>
        void OnEnable()
        {
            Rebuild();
        }

        void CullChildren()
        {
            // Avoid further processing without collection
            if (null == scrollViews)
            {
                return;
            }

            // Compute clip region bounds
            float
                min = clipPanel.finalClipRegion.x,
                max = clipPanel.finalClipRegion.z / 2.0f;

            // With tolerance
            min -= (max + Tolerance.x);
            max += (clipPanel.finalClipRegion.x + Tolerance.x);

            // Backup panel position
            Vector3
                adjust
                    = new Vector3(
                        (clipPanel.transform.position.x)
                            * (1.0f / clipPanel.transform.lossyScale.x),
                        (clipPanel.transform.position.y)
                            * (1.0f / clipPanel.transform.lossyScale.y),
                        (clipPanel.transform.position.z)
                            * (1.0f / clipPanel.transform.lossyScale.z));

            // For each item
            foreach (UIDragScrollView component in scrollViews)
            {
                if (CalculateSize)
                {
                    // Backup component bounds
                    Bounds
                        cls
                            = NGUIMath
                                .CalculateRelativeWidgetBounds(
                                    clipPanel.transform,
                                    component.transform,
                                    true);

                    // Pick component bounds
                    float
                        dmin = cls.center.x - (cls.extents.x),
                        dmax = cls.center.x + (cls.extents.x);

                    // Compare bounds
                    bool
                        isVisible = (!(dmax < min) && !(dmin > max));

                    // Hide or show component
                    if (component.gameObject.activeSelf != isVisible)
                    {
                        UnityUIHelper
                            .SetActiveSilent(
                                component.gameObject,
                                isVisible);
                    }
                }
                else
                {

                    // Backup component bounds
                    float
                        dmin = (
                            component.transform.position.x
                                * (1.0f / component.transform.lossyScale.x))
                            - adjust.x
                            - CellWidth,
                        dmax = (
                            component.transform.position.x
                                * (1.0f / component.transform.lossyScale.x))
                            - adjust.x
                            + CellWidth;

                    // Compare bounds
                    bool
                        isVisible = (!(dmax < min) && !(dmin > max));

                    // Hide or show component
                    if (component.gameObject.activeSelf != isVisible)
                    {
                        UnityUIHelper
                            .SetActiveSilent(
                                component.gameObject,
                                isVisible);
                    }
                }
            }
        }

        /// <summary>
        /// Clears scrollViews first, so having no panel, or a panel without clipping, leaves no
        /// collection. Otherwise it keeps UIDragScrollView components whose transform is a direct
        /// child of Parent and whose GameObject is active at that moment. Items hidden at rebuild
        /// time are not included.
        /// </summary>
        void Rebuild()
        {
            // Restore
            scrollViews = null;

            // Reference panel
            clipPanel
                = this.FindComponent<UIPanel>(
                    true);

            // Stop if essential hasn't loaded
            if (null == clipPanel
                || UIDrawCall.Clipping.None == clipPanel.clipping)
            {
                // Nothing found
                return;
            }

            // Fix update collection
            scrollViews
                = UnityComponentHelper
                    .FindComponentsRecursively<UIDragScrollView>(
                        Parent,
                        false)
                    .Where(
                        (UIDragScrollView dsv)
                            => dsv.transform.parent == Parent
                                && dsv.gameObject.activeSelf)
                    .ToList<UIDragScrollView>();
        }
    }

    // Child Class
    public abstract class WidgetDefinitionSpriteBase : MonoBehaviour
    {
        // Public Variables

        public string Content
            = WidgetDefinitionSpriteBase.ContentPrefix
                + "{0}"
                + WidgetDefinitionSpriteBase.ContentSuffix;

        // Protected Variables

        protected static readonly string ContentPrefix = "Images/";

        /// <summary>
        /// Combined with ContentPrefix in Content's initializer, so Content defaults to
        /// Images/{0}.png and a DisplayName of Sword is looked up as Images/Sword.png.
        /// </summary>
        protected static readonly string ContentSuffix = ".png";
        
        protected static readonly string EmptyText = string.Empty;

        /// <summary>
        /// Found in Init; SetDefinition dereferences it and its atlas, so Init has to run first.
        /// </summary>
        protected UISprite iconSprite;

        /// <summary>
        /// Optional; SetDefinition skips it when Init finds none.
        /// </summary>
        protected ButtonCustomEventBase buttonEvent;

        protected UIButton button;

        // Protected Methods

        protected void Init()
        {
            // Init is protected and not an override, so a subclass has to call it itself before
            // SetDefinition.
            iconSprite
                = UnityGameObjectHelper.FindComponent<UISprite>(
                    this.gameObject,
                    true);
            buttonEvent
                = UnityGameObjectHelper.FindComponent<ButtonCustomEventBase>(
                    this.gameObject,
                    true);
            button
                = UnityGameObjectHelper.FindComponent<UIButton>(
                    this.gameObject,
                    true);
        }

        // Public Methods

        public void SetDefinition(RequirementNode o)
        {
            // Format content
            string sprName
                = string.Format(
                    Content,
                    o.DisplayName);

            // Lookup content
            UISpriteData sprData
                = iconSprite.atlas.GetSprite(sprName);

            // If exists
            if (null != (object)sprData)
            {
                // Backup name
                iconSprite.spriteName
                    = sprData.name;

                // Update the rendered size
                iconSprite.MakePixelPerfect();
            }

            // Optionally update button event
            if (null != buttonEvent)
            {
                // Runs whether or not a sprite was found, so the button event always carries the
                // latest definition.
                buttonEvent.ObjectParameter = o;
            }

            // Optionally update button visual
            if (null != button)
            {
                // spriteName is either the sprite just found or, when the atlas had no match, the
                // one shown before. All four states get the same name, so pressing or hovering
                // does not change the image.
                button.normalSprite     = iconSprite.spriteName;
                button.pressedSprite    = iconSprite.spriteName;
                button.hoverSprite      = iconSprite.spriteName;
                button.disabledSprite   = iconSprite.spriteName;
            }
        }
    }

    // Child Class
    public abstract class WidgetHighlightIconBase : MonoBehaviour
    {
        // Public Variables

        public GameObject ContainerPrefab;

        /// <summary>
        /// Detached and re-parented under a fresh ContainerPrefab instance each time the component
        /// is enabled.
        /// </summary>
        public GameObject IconObject;

        // Private Variables

        private GameObject iconInstance;

        /// <summary>
        /// Enabling rebuilds the container. IconObject is detached first so that destroying the
        /// previous container cannot take the icon with it, and then CreateIcon makes a new
        /// container.
        /// </summary>
        void OnEnable()
        {
            // Detach from source
            IconObject.transform.parent = null;

            // Cleanup dynamic icon
            if (null != iconInstance)
            {
                // The old container disappears at the end of the frame, but the icon is already
                // outside it.
                GameObject.Destroy(iconInstance);
            }

            // Handle behavior
            CreateIcon();
        }

        /// <summary>
        /// NGUITools.AddChild creates the container under this GameObject, and IconObject is moved
        /// into it at its origin. The container is then parented to this transform again and
        /// centered, and the icon is made pixel perfect.
        /// </summary>
        void CreateIcon()
        {
            // Build container object
            iconInstance
                = NGUITools
                    .AddChild(
                        gameObject,
                        ContainerPrefab);

            // Attach detached object to container
            IconObject
                .transform
                .parent
                = iconInstance
                    .transform;

            // Reset positioning
            IconObject
                .transform
                .localPosition
                = Vector3.zero;

            iconInstance
                .transform
                .parent
                = transform;

            // Reset positioning
            iconInstance
                .transform
                .localPosition
                = Vector3.zero;

            // Zoom in to correct aliasing
            UnityUIHelper.MakePixelPerfect(
                IconObject.transform);
        }
    }

    // Child Class
    public abstract class WidgetMultiSpriteBase
        : LifeViewMonoBehaviour.RefreshableBase
    {
        // TAG descriptor for maximum value
        public string MaxValueDescriptor;

        // TAG descriptor for current value
        public string CurrentValueDescriptor;

        // Target maximum value
        public float MaxFixedValue = -1.0f;

        // Sprites step offsets in relation to current/max value
        public float[] SpritesOffsets;

        // Target
        protected UIMultiSprite multiSprite;

        // Cached current value
        protected long currentValue;

        // Current bound context
        protected ObjectContext valueSource;

        // Validation bit
        protected bool isReady = true;

        /// <summary>
        /// After the UIMultiSprite lookup, base.ResetRefreshTimer is called explicitly, because the
        /// unqualified name in this class refers to the hiding method below, which selects a sprite
        /// and reads the preloader's localizer.
        /// </summary>
        protected override void Init()
        {
            // Mark base as initialized
            base.Init();

            // Initialize sub porperties
            multiSprite
                = UnityGameObjectHelper
                    .FindComponent<UIMultiSprite>(
                        base.gameObject,
                        true);

            // Move validation bit
            if(null == multiSprite)
            {
                // A missing UIMultiSprite turns SetValueSource into a no-op.
                isReady = false;
            }

            // Reset refresh timer
            base.ResetRefreshTimer();
        }

        // Public Methods

        public void SetValueSource(ObjectContext o)
        {
            // Ensure correct payload
            if(!isReady)
            {
                // When not ready, the call returns before the null check, so a null source is
                // accepted silently in that state.
                return;
            }

            // Validate parameter
            if (null == o)
            {
                throw new ArgumentNullException("Parameter 'o' cannot be null.");
            }

            // Backup context
            valueSource
                = o;

            // Refresh
            ResetRefreshTimer();
        }

        // Supporting methods

        internal bool IsDescriptor(string o)
        {
            // True when o equals either descriptor by string value; a null o matches a descriptor
            // that is also null.
            return (this.MaxValueDescriptor == o
                || this.CurrentValueDescriptor == o);
        }

        // Behavior methods

        protected new void GetPreloader()
        {
            // Hides the base accessor. When a UIMultiSprite with sprites is found, SpritesOffsets
            // is replaced by a zero-filled array with one entry per step boundary, that is, sprite
            // count minus one. So 4 sprites give 3 offsets, and Mathf.Max turns 0 sprites into an
            // empty array.
            UIMultiSprite
                multiSprite
                    = UnityGameObjectHelper
                        .FindComponent<UIMultiSprite>(
                            base.gameObject,
                            true);

            // Procceed only if we got enough material
            if (null != multiSprite
                && null != multiSprite.Sprites)
            {
                // Prepare for all (N-1) steps
                SpritesOffsets
                    = new float[
                        Mathf.Max(
                            0,
                            multiSprite.Sprites.Length - 1)];
            }
        }

        /// <summary>
        /// Each consumed tick calls SetValueSource again with the stored context, which runs
        /// ResetRefreshTimer and re-selects the sprite.
        /// </summary>
        protected void Update()
        {
            // Rebind on refresh tick
            if (ConsumeRefreshTick())
            {
                SetValueSource(valueSource);
            }
        }

        /// <summary>
        /// Hides the base timer reset with sprite selection. When a descriptor is set and present
        /// in the localizer's settings bag, its value is converted to Int64 and replaces
        /// MaxFixedValue or currentValue; otherwise the previous value stays. The default
        /// MaxFixedValue of -1, or any maximum at or below zero, skips the ratio and shows sprite
        /// 0.
        /// </summary>
        protected new void ResetRefreshTimer()
        {
            // The settings bag is read on every call, so changed settings are picked up at the
            // next tick.
            PropertyBag abind
                = ((TrackerBase)base.GetPreloader().a())
                    .Cache()
                    .GetSettings();

            if (!string.IsNullOrEmpty(this.MaxValueDescriptor))
            {
                // Grab value
                object
                    value
                        = abind.GetValue(this.MaxValueDescriptor);

                // If we have it store it as fixed value
                if (null != value)
                {
                    this.MaxFixedValue
                        = Convert.ToInt64(
                            value);
                }
            }

            if (!string.IsNullOrEmpty(this.CurrentValueDescriptor))
            {
                // Grab value
                object
                    value
                        = abind.GetValue(this.CurrentValueDescriptor);

                // If we have it store it as buffered value
                if (null != value)
                {
                    currentValue
                        = Convert.ToInt64(
                            value);
                }
            }

            // Avoid division by ZERO
            if (0.0f < MaxFixedValue)
            {
                // Evaluate ratio
                float
                    sRatio
                        = (float)currentValue
                            / MaxFixedValue;

                // For each mapped step as from smallest to highest
                for (int i = 0; i < SpritesOffsets.Length; i++)
                {
                    // Is this the step we were looking for
                    if (sRatio <= this.SpritesOffsets[i])
                    {
                        // Change the indexed sprite
                        multiSprite.SetSpriteIndex(i);
                        // Offsets are scanned from the lowest index and the first one not below
                        // the ratio wins, so they must ascend. With offsets 0.25, 0.5 and 0.75, a
                        // current value of 30 and a maximum of 100, the ratio 0.3 first fits 0.5
                        // at index 1, so sprite 1 is shown.
                        return;
                    }
                }

                // Above every offset: show the highest step
                multiSprite.SetSpriteIndex(SpritesOffsets.Length);
            }
            else
            {
                // Show default (first) step
                multiSprite.SetSpriteIndex(0);
            }
        }

        /// <summary>
        /// Nothing happens on preload completion; this widget only updates from refresh ticks and
        /// SetValueSource.
        /// </summary>
        protected override void HandlePreloadComplete(
            object sender,
            EventArgs e)
        {
            // No action required
        }
    }

    // Child Class
    public abstract class WidgetSoundBase
        : LifeViewMonoBehaviour.RefreshableBase
    {
        /// <summary>
        /// Selects which NGUI event plays the sound; each component responds to exactly one of
        /// them.
        /// </summary>
        public enum Trigger
        {
            OnClick,
            OnMouseOver,
            OnMouseOut,
            OnPress,
            OnRelease,
        }

        public float volume = 1f;

        public float pitch = 1f;

        /// <summary>
        /// Passed to the preloader's Lookups().A whenever the configured trigger fires.
        /// </summary>
        public string audioGroupID;

        public LifeViewMonoBehaviour.WidgetSoundBase.Trigger trigger;

        protected override void HandlePreloadComplete(
            object sender,
            EventArgs e)
        {
            // Not implementing Refresh/Validate
            // as not implementing Update logic.
        }

        /// <summary>
        /// NGUI sends OnHover with true on enter and false on exit. OnMouseOver plays on enter and
        /// OnMouseOut on exit, and nothing plays while the component is disabled.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        void OnHover(bool isOver)
        {
            if (enabled)
            {
                if ((isOver
                        && trigger == Trigger.OnMouseOver)
                    || (!isOver
                        && trigger == Trigger.OnMouseOut))
                {
                    GetPreloader()
                        .a()
                        .Lookups()
                            .A(audioGroupID);
                }
            }
        }

        /// <summary>
        /// OnPress arrives with true on press and false on release, and these map to the OnPress
        /// and OnRelease triggers the same way.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        void OnPress(bool isPressed)
        {
            if (enabled)
            {
                if ((isPressed
                        && trigger == Trigger.OnPress)
                    || (!isPressed
                        && trigger == Trigger.OnRelease))
                {
                    GetPreloader()
                        .a()
                        .Lookups()
                            .A(audioGroupID);
                }
            }
        }

        /// <summary>
        /// OnClick carries no flag, so only the OnClick trigger matches.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        void OnClick()
        {
            if (enabled)
            {
                if(trigger == Trigger.OnClick)
                {
                    GetPreloader()
                        .a()
                        .Lookups()
                            .A(audioGroupID);
                }
            }
        }
    }

    // Child Class
    public abstract class WidgetSpriteBase : MonoBehaviour
    {
        // Public Variables

        public string Content
            = WidgetSpriteBase.ContentPrefix
                + "{0}"
                + WidgetSpriteBase.ContentSuffix;

        // Protected Variables

        protected static readonly string ContentPrefix = "Images/";

        /// <summary>
        /// Content is built from these when the field is initialized, giving Images/{0}.png by
        /// default.
        /// </summary>
        protected static readonly string ContentSuffix = ".png";
        
        protected static readonly string EmptyText = string.Empty;

        /// <summary>
        /// Found by Init together with the optional button; SetSprites needs it, so Init has to run
        /// first.
        /// </summary>
        protected UISprite sprite;

        protected UIButton button;

        // Protected Methods

        protected void Init()
        {
            sprite
                = UnityGameObjectHelper.FindComponent<UISprite>(
                    this.gameObject,
                    true);
            
            button
                = UnityGameObjectHelper.FindComponent<UIButton>(
                    this.gameObject,
                    true);
        }

        // Public Methods

        public void SetSprites(params string[] contents)
        {
            // Each candidate is formatted into Content and looked up in turn, and every match
            // overwrites the previous one, so the last name that exists wins. SetSprites("a", "b")
            // with both Images/a.png and Images/b.png present shows b, and with only a present
            // shows a. No match, or no arguments, leaves the sprite unchanged.
            foreach (string content
                in contents)
            {
                // Format content
                string sprName
                    = string.Format(
                        Content,
                        content);
                
                // Lookup content
                UISpriteData sprData
                    = sprite.atlas.GetSprite(sprName);
                
                // If exists
                if (null != (object)sprData)
                {
                    // Backup name
                    sprite.spriteName
                        = sprData.name;
                    
                    // Update the rendered size
                    sprite.MakePixelPerfect();
                    
                    // Optionally update button visual
                    if (null != button)
                    {
                        // The button states follow each match, so they end on the same sprite the
                        // UISprite shows.
                        button.normalSprite     = sprite.spriteName;
                        button.pressedSprite    = sprite.spriteName;
                        button.hoverSprite      = sprite.spriteName;
                        button.disabledSprite   = sprite.spriteName;
                    }
                }
            }
        }

        /// <summary>
        /// The path of the sprite shown, as SetSprites formatted it from Content.
        /// </summary>
        public IEnumerable<string> GetSpriteSheetPackageKeys()
        {
            // Returns a single-element array with the current spriteName, even if SetSprites has
            // never matched.
            return new string[] { sprite.spriteName };
        }
    }

    // Child Class
    public abstract class WidgetStateObjectBase : MonoBehaviour
    {
        // References

        public GameObject InactiveObject;

        public GameObject ActiveObject;

        // Public Methods

        public void SetActiveState(bool state)
        {
            // Properly set active states
            InactiveObject.SetActive(!state);
            // Exactly one of the two objects is left active. The panel refresh below runs only
            // when a UIWidget found under this object belongs to a panel, and it then expects both
            // objects to contain a UIWidget with a panel.
            ActiveObject.SetActive(state);

            // Redraw only if part of drawn component
            if (null
                != this
                    .FindComponentRecursively<UIWidget>(
                        true)
                        .panel)
            {
                // Force update inactive UI
                InactiveObject
                    .FindComponentRecursively<UIWidget>(
                        true)
                        .panel
                        .Refresh();
                
                // Force update active UI
                ActiveObject
                    .FindComponentRecursively<UIWidget>(
                        true)
                        .panel
                        .Refresh();
            }
        }
    }

    // Child Class
    public abstract class WidgetToggleGroupBase : MonoBehaviour
    {
        // Public Variables

        public UIToggle[] Childs;

        public string Id;

        /// <summary>
        /// Invoked with Id and the new index after each toggle change; a null delegate means no
        /// listener.
        /// </summary>
        public Action<string, int> StateChangeEvent;

        // Instance Getter Methods

        public int GetSelectedIndex()
        {
            if (null == selectedIndex)
            {
                selectedIndex = this.FindSelectedIndex();
            }
            return (int)selectedIndex;
        }
        
        // Instance Setter Methods

        void SetSelectedIndex(int p)
        {
            selectedIndex = p;
        }

        /// <summary>
        /// The index is rescanned before the event is raised, so listeners receive the current
        /// selection rather than the cached one.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public void HandleToggleChangedEvent()
        {
            this.SetSelectedIndex(this.FindSelectedIndex());

            if (null != StateChangeEvent)
            {
                StateChangeEvent(
                    this.Id,
                    this.GetSelectedIndex());
            }
        }
    
        /// <summary>
        /// Returns the index of the first toggle whose value is true, or -1 when none is on or
        /// Childs is empty.
        /// </summary>
        private int FindSelectedIndex()
        {
            for (int i = 0; i < Childs.Length; ++i)
            {
                if ((bool)Childs[i].value)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts at -1 rather than null, so GetSelectedIndex reports -1 until
        /// HandleToggleChangedEvent stores a scan result.
        /// </summary>
        private int? selectedIndex = -1;
    }

    // Child Class
    public abstract class WidgetTweenTriggerBase : MonoBehaviour
    {
        // Public Variables

        public UITweener[] Tweener;

        // Public Methods

        public void PlayTweens()
        {
            // Attempt lazy loading
            if (null == Tweener
                || 0 == Tweener.Length)
            {
                // When nothing is assigned in the inspector, the tweeners are looked up on first
                // play and kept in the field for later calls. Each one is then reset and played
                // forward, so every play restarts from the first frame.
                Tweener = this.FindComponents<UITweener>(
                    true);
            }

            // For all tweeners
            foreach (UITweener ten in Tweener)
            {
                // Move to starting state
                ten.ResetToBeginning();

                // Play forward
                ten.PlayForward();
            }
        }
    }

    // Child Class
    public abstract class WidgetWindowBase : MonoBehaviour
    {
        // Public Variables

        public WidgetWindow.WindowVisibility
            Visibility;

        public bool IsBlockingInput;

        public bool RemainsVisible;

        public bool BlockBackEvent;

        public string Name;

        public string TargetParent;

        public LifeViewMonoBehaviour.WidgetWindowListenerBase[] OnActivate;

        public LifeViewMonoBehaviour.WidgetWindowListenerBase[] OnDeactivate;

        // Private Variables

        private int depthGroup;

        // Getter Methods

        public int GetDepthGroup()
        {
            return depthGroup;
        }

        // Instance Setter Methods

        public void SetDepthGroup(int p)
        {
            // Cache property
            depthGroup = p;

            // Spot all panels in current object
            List<UIPanel> pns
                = gameObject
                    .FindFirstComponents<UIPanel>(
                        true);

            // For each panel context
            int i = 0;
            // Panels are renumbered in ascending depth order to depthGroup * 100 + i, and
            // AdjustDepth receives the difference from the current depth. With depthGroup 3 and
            // panels at depths 5, 2 and 9, they become 300, 301 and 302, and the panel at 5 is
            // shifted by -5 + 301 = 296. Groups stay separate only while a window has fewer than
            // 100 panels.
            foreach (UIPanel panel
                in pns.OrderBy(
                    (UIPanel o)
                        => o.depth))
            {
                // Adjust context
                NGUITools
                    .AdjustDepth(
                        panel.gameObject,
                        -(panel.depth)
                        + (depthGroup * 100 + i));

                // Move to next
                i++;
            }
        }
    }

    // Child Class
    public abstract class WidgetWindowListenerBase : MonoBehaviour
    {
        // Public Methods

        public abstract void Activate(ContactPresenter o, bool p);

        /// <summary>
        /// Both calls pass the presenter and a flag; among the listeners here, only the tween
        /// listener reads the flag.
        /// </summary>
        public abstract void Deactivate2(ContactPresenter o, bool p);
    }

    // Child Class
    public class WidgetWindowListenerAnimatorBase
        : WidgetWindowListenerBase
    {
        // Private Variables

        UnityEngine.Animator animator;

        /// <summary>
        /// Looks up the Animator on first use and caches it, so a listener that is never called
        /// never searches.
        /// </summary>
        UnityEngine.Animator GetAnimator()
        {
            if (null == animator)
            {
                animator
                    = Life
                        .Unity
                        .Utility
                        .UnityComponentHelper
                        .FindComponent<UnityEngine.Animator>(
                            this,
                            true);
            }
            return animator;
        }

        // Public Methods

        public override void Activate(ContactPresenter o, bool p)
        {
            // Play show animation
            GetAnimator().Play("Intro");
        }

        /// <summary>
        /// Plays the Outro state on the cached Animator; the presenter and the flag are ignored.
        /// </summary>
        public override void Deactivate2(ContactPresenter o, bool p)
        {
            // Play hide animation
            GetAnimator().Play("Outro");
        }
    }

    // Child Class
    public class WidgetWindowListenerEnableBase
        : WidgetWindowListenerBase
    {
        /// <summary>
        /// Activation shows this listener's own GameObject and deactivation hides it; the presenter
        /// and the flag are unused.
        /// </summary>
        public override void Activate(ContactPresenter o, bool p)
        {
            gameObject.SetActive(true);
        }

        public override void Deactivate2(ContactPresenter o, bool p)
        {
            gameObject.SetActive(false);
        }
    }

    // Child Class
    public class WidgetWindowListenerSoundBase
        : WidgetWindowListenerBase
    {
        // Public Variables

        public string ActivateAudioGroupID;

        public string DeactivateAudioGroupID;

        // Public Methods

        public override void Activate(ContactPresenter o, bool p)
        {
            // Audio goes through the presenter passed with each call rather than a stored
            // reference, for both the activate and deactivate ids.
            o
                .Lookups()
                .A(ActivateAudioGroupID);
        }

        public override void Deactivate2(ContactPresenter o, bool p)
        {
            o
                .Lookups()
                .A(DeactivateAudioGroupID);
        }
    }

    // Child Class
    public class WidgetWindowListenerTweenBase
        : WidgetWindowListenerBase
    {
        // Variables

        private List<UITweener> tweeners
            = new List<UITweener>();

        /// <summary>
        /// An extra tweener bound in the inspector; Awake adds it unless it is already among the
        /// ones found on this object.
        /// </summary>
        public UITweener
            Tweener;

        // Private Methods

        void Awake()
        {
            // Append embeded content
            foreach (UITweener o in this.FindComponents<UITweener>(true))
            {
                // Collected once in Awake, so tweeners added later are not played.
                tweeners.Add(o);
            }

            // And externally bound one
            if (null != Tweener
                && !tweeners.Contains(Tweener))
            {
                tweeners.Add(Tweener);
            }
        }

        // Public Methods
        
        public override void Activate(ContactPresenter o, bool p)
        {
            foreach (UITweener ten in tweeners)
            {
                // With the flag set, each tween restarts from its beginning; without it, the tween
                // continues forward from where it is.
                if (p)
                {
                    ten.ResetToBeginning();
                }
                ten.PlayForward();
            }
        }

        public override void Deactivate2(ContactPresenter o, bool p)
        {
            // With the flag set, tweens snap back to the beginning without playing; without it,
            // they play in reverse from their current state.
            if (p)
            {
                foreach (UITweener ten in tweeners)
                {
                    ten.ResetToBeginning();
                }
            }
            else
            {
                foreach (UITweener ten in tweeners)
                {
                    ten.PlayReverse();
                }
            }
        }
    }
}
