public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueShopCategoryContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            // Loading is reported as started and then completed at once, since this container has
            // no asynchronous work of its own.
            base.AssignFacade(owner);
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }

        internal void BindCategory(Handlers.LinkedNode category)
        {
            this.SetCategory(category);
            // The category's Description is stored under the Messages2.Gx() key as a placeholder.
            // The cast on the next line throws InvalidCastException unless the category is also a
            // Sessions.RequirementNode.
            this.GetPropertyBag().SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(category.Description, null));
            this.GetPropertyBag().MergeFrom(new[] { base.CollectViewData((Sessions.RequirementNode)category) });
        }

        internal void ApplyButtonParameter(object objectParameter, System.Action<object, Game2.PayloadEventArgs> callbackAction)
        {
            // Only a single ButtonCustomEventBase is looked up, through the singular
            // FindComponentRecursively, so only that button gets the parameter. The offer
            // container's version of this method sets every button it finds.
            var button = Life.Unity.Utility.UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true);

            if (null != button)
            {
                button.ObjectParameter = objectParameter;
            }
        }
    }

    public abstract class DialogueShopCategoryMultiBase : DialogueShopCategoryBase
    {
        /// <summary>
        /// Each button is paired by index with the label at the same position in
        /// SubCategoriesLabels. The labels array must be at least as long as this one, or
        /// AssignFacade will index past its end.
        /// </summary>
        public UnityEngine.GameObject[] SubCategoriesButtons;
        public UnityEngine.GameObject[] SubCategoriesLabels;

        /// <summary>
        /// A format string that is filled with a category's DisplayName to build the path of that
        /// category's texture in NotifyFinished.
        /// </summary>
        protected readonly string labelFormat = Text2.Messages2.acl();

        /// <summary>
        /// These two maps link each shown subcategory to its button and its label. They are filled
        /// in AssignFacade, read by the texture callback and by Add2, and emptied in
        /// ReleaseChildren.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Handlers.LinkedNode, UnityEngine.GameObject> buttonsByCategory = new System.Collections.Generic.Dictionary<Handlers.LinkedNode, UnityEngine.GameObject>();
        private readonly System.Collections.Generic.Dictionary<Handlers.LinkedNode, UnityEngine.GameObject> labelsByCategory = new System.Collections.Generic.Dictionary<Handlers.LinkedNode, UnityEngine.GameObject>();

        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        public override event System.EventHandler<System.EventArgs> OnCategoryChanged
        {
            add
            {
                // The handlers are kept in a private delegate field so that OnSelectCategory can
                // invoke them directly.
                categoryChangedHandler += value;
            }
            remove
            {
                categoryChangedHandler -= value;
            }
        }

        private System.EventHandler<System.EventArgs> categoryChangedHandler;
        /// <summary>
        /// selectedCategory and subCategories are both set by Assign, which must run before
        /// AssignFacade reads them.
        /// </summary>
        private Handlers.LinkedNode selectedCategory;
        /// <summary>
        /// This holds the outstanding texture load from NotifyFinished. It is null when no load is
        /// in flight.
        /// </summary>
        private App.Threading.IStreamReader pendingTextureRequest;
        private System.Collections.Generic.IList<Handlers.LinkedNode> subCategories;

        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            // selectedCategory is read before the base call, so a null value here, from Assign not
            // yet having run, throws.
            this.GetPropertyBag().SetValue(Text2.Messages2.aEM(), Core.PlaceholderExtensions.ToPlaceholder(selectedCategory.Description, null));
            base.AssignFacade(owner);

            // The i-th subcategory gets the i-th button and label. For example, with 4 buttons and
            // 2 subcategories, slots 0 and 1 are bound and slots 2 and 3 are hidden.
            for (int i = 0; i < SubCategoriesButtons.Length; i++)
            {
                if (i < subCategories.Count)
                {
                    Handlers.LinkedNode category = subCategories[i];

                    // Dictionary.Add throws on a duplicate key. The maps must therefore be empty
                    // here, which ReleaseChildren ensures, and the same category must not appear
                    // twice in subCategories.
                    buttonsByCategory.Add(category, SubCategoriesButtons[i]);
                    labelsByCategory.Add(category, SubCategoriesLabels[i]);

                    var dialogue = SubCategoriesButtons[i].GetComponent<DialogueShopCategoryContainerBase>();

                    // The child container is given this dialogue's facade before it is bound, so
                    // that its own AssignFacade path has an owner.
                    dialogue.Init(this.GetFacade());
                    dialogue.BindCategory(category);
                }
                else
                {
                    Life.Unity.Utility.UnityUIHelper.SetActive(SubCategoriesButtons[i], false);
                    Life.Unity.Utility.UnityUIHelper.SetActive(SubCategoriesLabels[i], false);
                }
            }

            // Loading is reported as complete later, in OnTexturesLoaded, after the category
            // textures have arrived.
            RaiseLoadStarted();
            ProcessChildren();
        }

        public override void ReleaseChildren()
        {
            // If a texture request is still outstanding, ReadLine(true) is called on it and the
            // reference is dropped. This happens before the maps are cleared.
            if (null != pendingTextureRequest)
            {
                pendingTextureRequest.ReadLine(true);
                pendingTextureRequest = null;
            }

            // Clearing the maps lets a later AssignFacade call Add on them again without hitting
            // duplicate keys. It also makes the ContainsKey checks in a late texture callback find
            // nothing.
            buttonsByCategory.Clear();
            labelsByCategory.Clear();

            base.ReleaseChildren();
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();


            // One path is built for each entry of PendingTasks, in order. Position n in
            // texturePaths corresponds to position n in the list passed as userParams.
            var texturePaths = new string[PendingTasks.Count];
            int iter = 0;

            foreach (var category in PendingTasks)
            {
                // Each category is cast to Sessions.RequirementNode to reach its DisplayName. The
                // name is then put through labelFormat to make the path.
                texturePaths.SetValue(string.Format(labelFormat, ((Sessions.RequirementNode)category).DisplayName), iter++);
            }

            // PendingTasks goes along as a read-only list in the user parameters, so the callback
            // can map each result back to its category by position.
            pendingTextureRequest = this.GetFacade().Store().LoadAssets<UnityEngine.Texture2D>(
                texturePaths,
                new App.Views.Callback<UnityEngine.Texture2D>(OnTexturesLoaded),
                new object[] { Algorithms.Enumerables.i(PendingTasks).AsReadOnly() },
                true);
        }

        private void OnTexturesLoaded(System.Collections.Generic.Dictionary<string, UnityEngine.Texture2D> data, object[] userParams)
        {
            // The request has finished, so it is cleared here. A later ReleaseChildren then does
            // not call ReadLine on it.
            pendingTextureRequest = null;
            var categories = userParams[0] as System.Collections.Generic.IList<Handlers.LinkedNode>;
            var iter = 0;

            // The nth entry of data is paired with categories[n]. This depends on data being
            // enumerated in the same order as the requested paths.
            foreach (var pair in data)
            {
                // A missing texture still advances iter, which keeps the later entries lined up
                // with their categories.
                if (null == pair.Value)
                {
                    iter++;

                    continue;
                }

                var category = categories[iter];

                // ContainsKey guards the case of a category that has no button, such as one beyond
                // the available button slots, or maps that ReleaseChildren has cleared.
                if (buttonsByCategory.ContainsKey(category))
                {
                    var fileds = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UITexture>(buttonsByCategory[category], true);

                    foreach (var f in fileds)
                    {
                        // The material is cleared before the loaded texture is assigned as
                        // mainTexture. MakePixelPerfect is then applied to the widget's transform.
                        f.material = null;
                        f.mainTexture = pair.Value;
                        Life.Unity.Utility.UnityUIHelper.MakePixelPerfect(f.transform);
                    }
                }

                if (labelsByCategory.ContainsKey(category))
                {
                    var fileds = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UITexture>(labelsByCategory[category], true);

                    foreach (var f in fileds)
                    {
                        f.material = null;
                        f.mainTexture = pair.Value;
                        Life.Unity.Utility.UnityUIHelper.MakePixelPerfect(f.transform);
                    }
                }

                iter++;
            }

            // CurrentCategory is re-applied after the textures arrive, so the button and label
            // visibility is set once all images are in place.
            this.Add2(CurrentCategory);
            RaiseLoadCompleted();
        }

        public override void Assign(System.Collections.Generic.ICollection<Handlers.LinkedNode> viewableCategories, System.Collections.Generic.ICollection<Nodes.Unit> blockOffers)
        {
            // Both filters use the same predicate, which tests each child of a category for
            // membership in that category's own child list. selectedCategory comes from the C
            // call, while subCategories takes, through H, the categories that fail the predicate.
            selectedCategory = Algorithms.Enumerables.C(viewableCategories, l => Algorithms.Enumerables.a(l.GetChildren(), child => l.GetChildren().Contains(child)));
            subCategories = Algorithms.Enumerables.i(Algorithms.Enumerables.H(viewableCategories, l => !Algorithms.Enumerables.a(l.GetChildren(), child => l.GetChildren().Contains(child))));

            // Only the subcategories are passed on to the base class. The selected category itself
            // is kept apart and is used for the title in AssignFacade.
            base.Assign(subCategories, blockOffers);
        }

        public override void Add2(Handlers.LinkedNode category)
        {
            // A category that is not in PendingTasks is replaced, for the base class, by the one D
            // picks from PendingTasks.
            if (PendingTasks.Contains(category))
            {
                base.Add2(category);
            }
            else
            {
                base.Add2(Algorithms.Enumerables.D(PendingTasks));
            }

            // The toggling below compares against the category argument, not the one handed to the
            // base. The chosen category's button is hidden and its label is shown, while every
            // other category shows its button and hides its label. If the argument is not a key in
            // a map, every button in that map is shown and every label hidden.
            foreach (var pair in buttonsByCategory)
            {
                if (pair.Key == category)
                {
                    Life.Unity.Utility.UnityUIHelper.SetActive(pair.Value, false);
                }
                else
                {
                    Life.Unity.Utility.UnityUIHelper.SetActive(pair.Value, true);
                }
            }

            foreach (var pair in labelsByCategory)
            {
                if (pair.Key == category)
                {
                    Life.Unity.Utility.UnityUIHelper.SetActive(pair.Value, true);
                }
                else
                {
                    Life.Unity.Utility.UnityUIHelper.SetActive(pair.Value, false);
                }
            }
        }

        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        public void OnSelectCategory()
        {
            // UIButton.current is the button whose click is being handled. Only clicks on one of
            // the subcategory buttons go any further.
            if (Algorithms.Enumerables.a(buttonsByCategory, pair => pair.Value == UIButton.current.gameObject))
            {
                var pair = Algorithms.Enumerables.b(buttonsByCategory, p => p.Value == UIButton.current.gameObject);

                this.Add2(pair.Key);
                // The offers shown are those of CurrentCategory as it stands after Add2, which may
                // be the fallback category rather than the clicked one.
                base.ShowOffers(CurrentCategory);

                if (null != this.categoryChangedHandler)
                {
                    // Listeners receive null event arguments, not EventArgs.Empty.
                    this.categoryChangedHandler(this, null);
                }
            }
        }
    }

    public abstract class DialogueShopCategorySingleBase : DialogueShopCategoryBase
    {
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        public override event System.EventHandler<System.EventArgs> OnCategoryChanged
        {
            add
            {
                categoryChangedHandler += value;
            }
            remove
            {
                categoryChangedHandler -= value;
            }
        }

        private System.EventHandler<System.EventArgs> categoryChangedHandler;

        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            // CurrentCategory must already be set before this runs, because its Description is
            // read before the base call.
            this.GetPropertyBag().SetValue(Text2.Messages2.aEM(), Core.PlaceholderExtensions.ToPlaceholder(CurrentCategory.Description, null));
            base.AssignFacade(owner);
            RaiseLoadStarted();
            ProcessChildren();
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            // There are no textures to wait for here, so completion is raised as soon as the base
            // has finished.
            RaiseLoadCompleted();
        }
    }

    public abstract class DialogueShopChargeContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            base.AssignFacade(owner);
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }

        /// <summary>
        /// Each WidgetSpriteBase under this transform is given the invoice node's DisplayName as
        /// its only sprite name. The amount spent and the icon string for the same name are then
        /// stored in the property bag.
        /// </summary>
        internal void ApplyInvoice(Handlers.CostedNode.CostSummary invoice)
        {
            Life.Unity.Utility.UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetSpriteBase>.Call(transform,
                widget =>
                {
                    widget.SetSprites(new[] { invoice.GetNode().DisplayName });
                });

            this.GetPropertyBag().SetValue(Text2.Messages2.LY(), invoice.spent);
            this.GetPropertyBag().SetValue(Text2.Messages2.vc(), Life.Unity.Utility.UnityUIHelper.GetIconString(invoice.GetNode().DisplayName));
        }
    }

    public abstract class DialogueShopOfferContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// Normal hides the highlight icons and Highlight shows them, as SetHighlightState shows.
        /// </summary>
        public enum State
        {
            Normal = 0,
            Highlight = 1,
        }

        private Nodes.Unit offer;
        private Core.TextEntry offerDetail;

        /// <summary>
        /// Returns the offer stored by BindOffer or SetupOfferCharges. It is null until one of
        /// those has run.
        /// </summary>
        public Nodes.Unit GetContentItems()
        {
            return offer;
        }

        private void SetOffer(Nodes.Unit value)
        {
            offer = value;
        }

        /// <summary>
        /// Returns the product passed to BindOffer. SetupOfferCharges sets it to null.
        /// </summary>
        public Core.TextEntry GetChildDialogues()
        {
            return offerDetail;
        }

        private void SetOfferDetail(Core.TextEntry value)
        {
            offerDetail = value;
        }

        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            base.AssignFacade(owner);
            RaiseLoadStarted();
            RaiseLoadCompleted();
        }

        public override void ReleaseChildren()
        {
            // The highlight is reset before release, so a reused container does not keep showing
            // its highlight icons.
            this.SetHighlightState(State.Normal);

            base.ReleaseChildren();
        }

        internal void BindOffer(Nodes.Unit offer, Core.TextEntry product)
        {
            this.SetOffer(offer);
            this.SetOfferDetail(product);
            this.GetPropertyBag().SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(offer.GetBonus()), null));

            // Without a product, the price slot gets a lazily computed placeholder built by
            // BuildDashPlaceholder, in place of product.Language.
            if (null == product)
            {
                this.GetPropertyBag().SetValue(Text2.Messages2.LY(), new Core.PlaceholderValue(BuildDashPlaceholder, null));
            }
            else
            {
                this.GetPropertyBag().SetValue(Text2.Messages2.LY(), product.Language);
            }
        }

        internal void SetupOfferCharges(Nodes.Unit offer)
        {
            this.SetOffer(offer);
            // The detail is cleared so that GetChildDialogues does not return a product left over
            // from an earlier BindOffer.
            this.SetOfferDetail(null);

            var priceTitle = Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(offer.GetBonus());
            // The price stays 0 when no binding matches, and in that case the sprites are left
            // unchanged.
            var price = 0L;
            // The offer is read back through GetContentItems, which only works because SetOffer
            // has just stored it.
            var invoice = Algorithms.Enumerables.C(this.GetContentItems().bindings, i => i.IsDisabled());

            if (null != invoice)
            {
                price = invoice.spent;

                Life.Unity.Utility.UnityBehaviourHelper<LifeViewMonoBehaviour.WidgetSpriteBase>.Call(transform,
                       widget =>
                       {
                           widget.SetSprites(new[] { invoice.GetNode().DisplayName });
                       });
            }

            this.GetPropertyBag().SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(priceTitle, null));
            this.GetPropertyBag().SetValue(Text2.Messages2.LY(), price);
            // View data from both the bonus's owner and the bonus itself is merged into
            // CustomData. The second merge casts the bonus to Sessions.RequirementNode, which
            // throws InvalidCastException if the bonus is not one.
            CustomData.MergeFrom(new[] { this.CollectViewData(this.GetContentItems().GetBonus().GetOwner()) });
            CustomData.MergeFrom(new[] { this.CollectViewData((Sessions.RequirementNode)this.GetContentItems().GetBonus()) });
        }

        internal void ApplyButtonParameter(object objectParameter, System.Action<object, Game2.PayloadEventArgs> callbackAction)
        {
            // Unlike the category container, this sets the parameter on every
            // ButtonCustomEventBase found under the container.
            var buttons = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true);

            foreach (var b in buttons)
            {
                b.ObjectParameter = objectParameter;
            }
        }

        internal void SetHighlightState(State state)
        {
            var highlightIcon = Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetHighlightIconBase>(gameObject, true);

            foreach (var h in highlightIcon)
            {
                // Each highlight icon is active only when the state is Highlight.
                h.gameObject.SetActive(State.Highlight == state);
            }
        }

        internal void GetCategoryDefinitions()
        {
            // Load start is raised only when a facade has been assigned. Without one, the call
            // does nothing.
            if (null != this.GetFacade())
            {
                RaiseLoadStarted();
            }
        }

        private object BuildDashPlaceholder(Core.PlaceholderValue value)
        {
            // The total byte count is divided by 10000000 and reduced modulo 3, giving 0, 1 or 2,
            // which then becomes -1, 1 or 3 through times 2 minus 1. A -1 is raised to 5 below, so
            // the result is a run of 5, 1 or 3 dashes.
            int length = (int)(((Configuration.TrackerBase)this.GetFacade()).Context().GetTotalBytes() / 10000000L % 3L) * 2 - 1;

            if (length < 1)
            {
                length = 5;
            }

            return new string('-', length);
        }
    }

    public abstract class DialogueShopOfferDefaultBase : DialogueShopOfferBase
    {
        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            base.AssignFacade(owner);

            // Without an offer, only the load calls below run and no fields are filled in.
            if (null != this.GetContentItems())
            {
                this.GetPropertyBag().SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(this.GetContentItems().GetBonus()), null));

                var definition = this.GetContentItems().GetBonus().GetOwner();

                this.GetPropertyBag().SetValue(Text2.Messages2.acL(), this.GetContentItems().GetBonus().Revision);
                this.GetPropertyBag().MergeFrom(new[] { this.CollectViewData(definition) });
                this.GetPropertyBag().MergeFrom(new[] { this.CollectViewData((Sessions.RequirementNode)this.GetContentItems().GetBonus()) });

                Life.Unity.Utility.UnityBehaviourHelper<LifeViewMonoBehaviour.ButtonCustomEventBase>.Call(gameObject.transform,
                    button =>
                    {
                        // Only buttons whose OnClickEvent is TradeClick carry the offer. Other
                        // buttons keep their own parameter.
                        if (button.OnClickEvent == Game2.ButtonAction.TradeClick)
                        {
                            button.ObjectParameter = this.GetContentItems();
                        }
                    });
            }

            RaiseLoadStarted();
            ProcessChildren();
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            RaiseLoadCompleted();
        }
    }

    public abstract class DialogueShopOfferTileObjectBase : DialogueShopOfferBase
    {
        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            base.AssignFacade(owner);

            if (null != this.GetContentItems())
            {
                // The as cast gives null when the bonus's owner is not a Handlers.Block, and the
                // ResolveChildren call on the next line would then throw. The owner must therefore
                // be a Block.
                var definition = this.GetContentItems().GetBonus().GetOwner() as Handlers.Block;
                var item = Algorithms.Enumerables.D(Core.ScopeExtensions.FilterByScope(definition.ResolveChildren(), ((Configuration.TrackerBase)this.GetFacade()).Context()));
                // If no child survives the scope filter, the count stays 0 and the icon name stays
                // empty.
                long cnt = 0;
                string sid = string.Empty;

                if (null != item)
                {
                    cnt = item.Multiplier;
                    sid = item.GetParent().DisplayName;
                }

                var page = definition as Nodes.SceneNode;
                var childDefinition = this.GetContentItems().GetBonus();

                // The loop climbs from the definition towards an enclosing Nodes.SceneNode. Each
                // step searches the owner's registry entries for the JN category, looking for one
                // whose children include the current owner. It stops when a SceneNode is reached
                // or when no entry matches, and in the latter case page stays null.
                while (null == page)
                {
                    childDefinition = Algorithms.Enumerables.C(((Handlers.EntityRegistry<Models.Component2>)((Core.ModelEntity)childDefinition.GetOwner()).GetOwner().Section12()).FindByCategory(Core.ShortcutKey.JN), i => i.Children().Contains(childDefinition.GetOwner()));

                    if (null == childDefinition)
                    {
                        break;
                    }

                    page = childDefinition.GetOwner() as Nodes.SceneNode;
                }

                // A fresh bag is built for this tile. The slot keys get defaults of 0 or empty
                // strings, so they have values even when no page is found.
                var stamp = new Core.PropertyBag(new Core.PropertyBag[0]);

                stamp.Put(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(Life.Unity.Utility.UnityUIHelper.GetOfferLocalizationTag(this.GetContentItems().GetBonus()), null));
                stamp.Put(Text2.Messages2.aEm(), definition.LeftExtent);
                stamp.Put(Text2.Messages2.aEN(), definition.RightExtent);
                stamp.Put(Text2.Messages2.aEn(), cnt);
                stamp.Put(Text2.Messages2.aEO(), Life.Unity.Utility.UnityUIHelper.GetIconString(sid));
                stamp.Put(Text2.Messages2.aEo(), ((Sessions.RequirementNode)definition).Limit2);
                stamp.Put(Text2.Messages2.aEP(), 0);
                stamp.Put(Text2.Messages2.aEp(), string.Empty);
                stamp.Put(Text2.Messages2.aEQ(), string.Empty);
                stamp.Put(Text2.Messages2.aEq(), string.Empty);

                if (null != page)
                {
                    item = null;

                    // The first slot is written under the Messages2.aER() key prefix. Later slots
                    // use aEr() plus a number plus gK(), and the number starts at 2 because of the
                    // pre-increment. Three slots therefore produce the prefix aER, then aEr 2 gK,
                    // then aEr 3 gK.
                    var indexOfSlot = 1;

                    foreach (var slot in Algorithms.Enumerables.H(Core.ScopeExtensions.FilterByScope(page.GetOwner(), ((Configuration.TrackerBase)this.GetFacade()).Context()), i => ((Core.ModelEntity)i.GetParent()).Category == Core.ShortcutKey.jh))
                    {
                        string query;

                        if (null == item)
                        {
                            item = slot;
                            query = Text2.Messages2.aER();
                        }
                        else
                        {
                            query = Text2.Messages2.aEr() + (++indexOfSlot) + Text2.Messages2.gK();
                        }

                        stamp.SetValue(query + Text2.Messages2.LY(), slot.Multiplier);
                        stamp.SetValue(query + Text2.Messages2.vc(), Life.Unity.Utility.UnityUIHelper.GetIconString(slot.GetParent().DisplayName));

                        // For slot parents with Id 12, 17 or 13, the Gx entry copies the icon
                        // string just stored under vc. All other parents get the Cache-formatted
                        // Description with the slot's Multiplier.
                        if (((Core.ModelEntity)slot.GetParent()).Id == 12u || ((Core.ModelEntity)slot.GetParent()).Id == 17u || ((Core.ModelEntity)slot.GetParent()).Id == 13u)
                        {
                            stamp.SetValue(query + Text2.Messages2.Gx(), stamp.GetValue(query + Text2.Messages2.vc()));
                        }
                        else
                        {
                            stamp.SetValue(query + Text2.Messages2.Gx(), ((Configuration.TrackerBase)this.GetFacade()).Cache().GetFormattedMessage(slot.GetParent().Description, slot.Multiplier));
                        }
                    }

                    // If no slot passed the filter, the item falls back to the one D picks from
                    // the page's owner, so the time and amount can still be shown.
                    if (null == item)
                    {
                        item = Algorithms.Enumerables.D(page.GetOwner());
                    }

                    if (null != item)
                    {
                        // page.Opacity2 is truncated to an int before it is formatted as a time
                        // string.
                        stamp.SetValue(Text2.Messages2.aEq(), Life.Unity.Utility.UnityUIHelper.GetTimeString((int)page.Opacity2));
                    }

                    var amountContainers = Life.Unity.Utility.UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialoguePromptAmountContainerBase>(this, true);

                    foreach (var wdg in amountContainers)
                    {
                        // Amount containers are set only when an item exists. In every case they
                        // are still appended to the child dialogue list.
                        if (null != item)
                        {
                            wdg.SetAmount(item.Multiplier, item.GetParent());
                        }
                    }

                    ((LifeViewMonoBehaviour.DialogueBase)this).GetChildDialogues().AddRange(amountContainers);
                }

                if (0 < definition.ResolveRefs().Count)
                {
                    // The first reference whose parent is a Handlers.ValueRange provides the extra
                    // amount and icon. If there is none, 0 and an empty string are stored.
                    var extra = Algorithms.Enumerables.C(definition.ResolveRefs(), e => e.GetParent() is Handlers.ValueRange);

                    stamp.SetValue(Text2.Messages2.aES(), null != extra ? extra.Multiplier : 0L);
                    stamp.SetValue(Text2.Messages2.aEs(), null != extra ? Life.Unity.Utility.UnityUIHelper.GetIconString(extra.GetParent().DisplayName) : string.Empty);
                }

                // The time entry is written only when Opacity is positive, and the value is
                // truncated to whole units by the int cast.
                if (0f < definition.Opacity)
                {
                    stamp.SetValue(Text2.Messages2.aET(), Life.Unity.Utility.UnityUIHelper.GetTimeString((int)definition.Opacity));
                }

                // The stamp is merged first, and the definition's own view data is merged after
                // it.
                this.GetPropertyBag().MergeFrom(new[] { stamp });
                this.GetPropertyBag().MergeFrom(new[] { base.CollectViewData((Sessions.RequirementNode)definition) });

                Life.Unity.Utility.UnityBehaviourHelper<LifeViewMonoBehaviour.ButtonCustomEventBase>.Call(gameObject.transform,
                    button =>
                    {
                        if (button.OnClickEvent == Game2.ButtonAction.TradeClick)
                        {
                            button.ObjectParameter = this.GetContentItems();
                        }
                    });
            }

            RaiseLoadStarted();
            // Completion is raised in NotifyFinished once the children have been processed.
            ProcessChildren();
        }

        protected override void NotifyFinished()
        {
            base.NotifyFinished();
            RaiseLoadCompleted();
        }
    }

    public abstract partial class DialogueShopOverviewBase : LifeViewMonoBehaviour.DialogueBase, App.Scenes.IMeshHandler
    {
        /// <summary>
        /// categories is stored as given by SetCategoryList and is not copied here.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<Handlers.LinkedNode> categories;
        /// <summary>
        /// filterContext must be set through SetProduct before AssignFacade, which reads its
        /// Description.
        /// </summary>
        protected Models.Slot filterContext;

        private UIRepositionGrid offerGrid;
        private App.Threading.IStreamReader pendingTextureRequest;

        public override void AssignFacade(App.Actions.ContactPresenter owner)
        {
            base.AssignFacade(owner);
            this.GetPropertyBag().SetValue(Text2.Messages2.Gx(), Core.PlaceholderExtensions.ToPlaceholder(filterContext.Description, null));
            // The grid used for offers is picked, through IsNamedGrid, from all UIRepositionGrid
            // components under this object. It must be found before InitializePrefabs, which
            // searches inside it.
            offerGrid = Algorithms.Enumerables.b(Life.Unity.Utility.UnityGameObjectHelper.FindComponentsRecursively<UIRepositionGrid>(this.gameObject, true), IsNamedGrid);

            InitializePrefabs();
            PopulateCategories();
        }

        public override void ReleaseChildren()
        {
            // Each category button's container is released before its object is destroyed. Unity's
            // Object.Destroy takes effect at the end of the frame, not immediately.
            foreach (var item in buttonsByCategory.Values)
            {
                Life.Unity.Utility.UnityGameObjectHelper.FindComponent<DialogueShopCategoryContainerBase>(item, true).ReleaseChildren();
                UnityEngine.Object.Destroy(item);
            }

            buttonsByCategory.Clear();

            // A texture request that is still outstanding gets ReadLine(true) and is then
            // forgotten, in the same way as in the multi-category dialogue.
            if (null != pendingTextureRequest)
            {
                pendingTextureRequest.ReadLine(true);
                pendingTextureRequest = null;
            }

            base.ReleaseChildren();
        }

        public virtual void SetProduct(Models.Slot definition)
        {
            this.filterContext = definition;
        }

        public virtual void SetCategoryList(System.Collections.Generic.IEnumerable<Handlers.LinkedNode> viewableCategories)
        {
            categories = viewableCategories;
        }

        private void InitializePrefabs()
        {
            // The prefab table is filled only once. Later calls find it non-empty and leave it
            // unchanged.
            if (categoryPrefabs.Count == 0)
            {
                var prefabs = Life.Unity.Utility.UnityComponentHelper.FindComponent<UIPrefab>(offerGrid, true);
                var tags = prefabs.Tags;
                var children = prefabs.Prefabs;

                // The template prefabs are hidden so that they do not show as entries in the grid
                // themselves.
                Life.Unity.Utility.UnityUIHelper.HidePrefabs(children);

                // Tags and prefabs are paired by index, up to the shorter of the two arrays. For
                // example, 3 tags and 2 prefabs give 2 entries, and the third tag is ignored.
                for (var i = 0; i < UnityEngine.Mathf.Min(tags.Length, children.Length); i++)
                {
                    categoryPrefabs.Add(tags[i], children[i]);
                }
            }
        }
    }
}
