/*
 * Lists the charge deficiencies passed in through SetDeficiencies or IChargeDeficiencyPrompt. For
 * each disabled entry, it clones ItemPrefab into ItemsGrid as a row whose amount container shows
 * the deficit, and registers that container as a child dialogue. The first disabled entry also
 * fills the prompt's own amount and icon. One entry that resolves to a take-me-there category is
 * chosen, and every TakeMeThere button is either shown with that category as its parameter or
 * hidden. ReleaseChildren releases and destroys the rows and forgets the deficiencies, so they
 * must be set again before the next AssignFacade.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Life.Unity.Utility;

using Algorithms;
using App.Actions;
using Configuration;
using Core;
using Game2;
using Handlers;
using Models;
using Sessions;
using Text2;

public partial class LifeViewMonoBehaviour
{
public abstract class DialoguePromptChargeDeficienciesBase : DialoguePromptBase, IChargeDeficiencyPrompt
{
	#region Fields

    private ICollection<CostedNode.CostSummary> deficiencies;

	#endregion

	#region Methods

	public override void AssignFacade (ContactPresenter cacheContext)
	{
		base.AssignFacade (cacheContext);

        // With no deficiencies set, no rows are built and the TakeMeThere buttons are left as they
        // are.
        if (null != deficiencies)
        {
            BuildDeficiencyItems();
            ShowFirstDeficiency();
        }

		RaiseLoadStarted ();
		ProcessChildren ();
	}

	public override void ReleaseChildren ()
	{
        if (null != ItemsGrid)
        {
            // Object.Destroy is deferred to the end of the frame, so childCount does not shrink
            // while this loop runs.
            for (int i = 0; i < ItemsGrid.transform.childCount; i++)
            {
                // Each grid child must hold an amount container. Rows are released and destroyed
                // here; the item prefab is kept.
                ItemsGrid.transform.GetChild(i).FindComponent<DialoguePromptAmountContainerBase>(true).ReleaseChildren();
                if (ItemsGrid.transform.GetChild(i).gameObject != ItemPrefab)
                {
                    UnityEngine.Object.Destroy(ItemsGrid.transform.GetChild(i).gameObject);
                }
            }
        }
        
        this.deficiencies = null;

		base.ReleaseChildren ();
	}

	#endregion

    public void SetDeficiencies(ICollection<CostedNode.CostSummary> Deficiencies)
	{
        this.deficiencies = Deficiencies;
	}

    void IChargeDeficiencyPrompt.SetEntries(ICollection<CostedNode.CostSummary> entries) { SetDeficiencies(entries); }


    protected override void NotifyFinished()
    {
        base.NotifyFinished();

        RaiseLoadCompleted();
    }
    

    private void ShowFirstDeficiency()
    {
        // Only disabled entries count; if none is disabled, the property bag is not touched.
        var first = Enumerables.FirstOrDefault(deficiencies, d => d.IsDisabled());
        if (null != first)
        {
            GetPropertyBag().SetValue(Messages2.Amount(), first.GetDeficit());
            GetPropertyBag().SetValue(Messages2.Icon(), UnityUIHelper.GetIconString(first.GetNode().DisplayName));
        }
    }

    private void BuildDeficiencyItems()
    {
        UIRepositionGrid grid = ItemsGrid;
        GameObject prefab = ItemPrefab;
        CostedNode.CostSummary takeMeThere = null;

        if (null != grid && null != prefab)
        {
            UnityUIHelper.HidePrefabs(prefab);

            Int32 count = 0;
            foreach (CostedNode.CostSummary deficiency in Enumerables.Where(deficiencies, d => d.IsDisabled()))
            {
                GameObject window = UnityUIHelper.CreateChild(grid.gameObject, prefab, false);
                // Rows are named "[1]", "[2]" and so on, in the order of the disabled entries.
                window.name = string.Format("[{0}]", ++count);
                window.SetActive(true);
                UnityUIHelper.MakePixelPerfect(window.transform);

                DialoguePromptAmountContainerBase container = window.FindComponent<DialoguePromptAmountContainerBase>(true);
                container.SetAmount(deficiency.GetDeficit(), deficiency.GetNode());
                this.GetChildDialogues().Add(container);

                if (null != this.FindTakeMeThereCategory(deficiency))
                {
                    // Picks the largest deficit among entries that have a category. On a tie the
                    // earlier entry stays, because the test is strict; for example, deficits 5, 8,
                    // 8 select the first 8.
                    if (null == takeMeThere || takeMeThere.GetDeficit() < deficiency.GetDeficit())
                    {
                        takeMeThere = deficiency;
                    }
                }
            }
        }
        else
        {
            // Without a grid or prefab no rows exist, so the first disabled entry with a category
            // is taken instead of the largest one.
            takeMeThere = Enumerables.FirstOrDefault(deficiencies, d => d.IsDisabled() && null != this.FindTakeMeThereCategory(d));
        }

        if (null != takeMeThere)
        {
            LinkedNode category = FindTakeMeThereCategory(takeMeThere);
            // Only buttons whose OnClickEvent is TakeMeThere are changed; all other buttons keep
            // their state and parameter.
            gameObject.Call<ButtonCustomEventBase>(button =>
            {
                if (ButtonAction.TakeMeThere == button.OnClickEvent)
                {
                    button.gameObject.SetActive(true);
                    button.ObjectParameter = category;
                }
            }, true);
        }
        else
        {
            gameObject.Call<ButtonCustomEventBase>(button =>
            {
                if (ButtonAction.TakeMeThere == button.OnClickEvent)
                {
                    button.gameObject.SetActive(false);
                    button.ObjectParameter = null;
                }
            }, true);
        }
    }

    private LinkedNode FindTakeMeThereCategory(CostedNode.CostSummary deficiency)
    {
        // The facade must be a TrackerBase, or this cast throws. The owner lookup keeps only
        // components whose Category is TakeMeThere.
        LabelList labels = ((TrackerBase)this.GetFacade()).Store().Section12();
        RequirementNode definition = deficiency.GetNode();
        Component2 shortcut = labels.FindByOwner(definition, c => ((ModelEntity)c).Category == ShortcutKey.TakeMeThere);
        if (null != shortcut)
        {
            // The shortcut's tags are read as a sequence of LinkedNode and reduced to one with
            // SingleOrDefault.
            LinkedNode category = Enumerables.SingleOrDefault((IEnumerable<LinkedNode>)shortcut.Tags2());
            if (null != category)
            {
                return category;
            }
        }
        return null;
    }
}
}
