/*
 * Builds the leaf tests and actions of a rule tree that reacts to event objects. Each nested guard
 * hands ObjectGuard a predicate over the incoming event plus a child RuleNode<object>, and each
 * nested handler hands ObjectActionRule an Action<object>. Type filters check the event's class,
 * or for ComponentMessage the class of its component field, and are null-tolerant. Value filters
 * compare one field against a constructor argument and cast without checking, so the event must
 * already have the shape they expect. Handlers ignore the event and send a request or marker
 * through a Dispatcher taken from their host.
 */
using System;
using System.Collections.Generic;
using Algorithms;
using AnimationData;
using App.Threading;
using App.Views;
using Archive;
using Behaviors;
using Configuration;
using Core;
using Handlers;
using Hud;
using Logging;
using Models;
using Nodes;
using Sessions;
using TutorialSteps;

namespace Game2
{
	public partial class PredicateSet
	{
		/// <summary>
		/// Matches any PayloadEventArgs. A null event fails because `is` is false for null and the
		/// &amp;&amp; stops there.
		/// </summary>
		public sealed class GsFilter : ObjectGuard
		{
			public GsFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is PayloadEventArgs;
			}
		}

		public sealed class GsCodeFilter : ObjectGuard
		{
			/// <summary>
			/// A base-constructor argument cannot refer to `this`, so the expected code lives in a
			/// fresh CodeMatcher whose bound Matches method is passed to ObjectGuard. Every filter
			/// built this way gets its own matcher instance, so two filters with different codes
			/// never share state.
			/// </summary>
			public GsCodeFilter(ButtonAction expectedCode, RuleNode<object> child) : base(new CodeMatcher { ExpectedCode = expectedCode }.Matches, child) { }
			private sealed class CodeMatcher
			{
				public ButtonAction ExpectedCode;
				public bool Matches(object ev)
				{
					// Unlike the Hh value filters further down, this checks the type itself and
					// returns false for a non-payload event instead of throwing.
					if (ev != null && ev is PayloadEventArgs)
					{
						PayloadEventArgs args = ev as PayloadEventArgs;
						// Compares with ==, so the event's source must equal the expected
						// ButtonAction exactly.
						return args.GetSource() == ExpectedCode;
					}
					return false;
				}
			}
		}

		public sealed class GsNameFilter : ObjectGuard
		{
			/// <summary>
			/// Uses the same capture pattern as GsCodeFilter, with a NameMatcher holding the
			/// expected label.
			/// </summary>
			public GsNameFilter(string expectedName, RuleNode<object> child) : base(new NameMatcher { ExpectedName = expectedName }.Matches, child) { }
			private sealed class NameMatcher
			{
				public string ExpectedName;
				public bool Matches(object ev)
				{
					if (ev != null && ev is PayloadEventArgs)
					{
						PayloadEventArgs args = ev as PayloadEventArgs;
						// The call is made on ExpectedName, so a null expected name throws on the
						// first payload event. A null label only yields false, because
						// string.Equals(object) returns false for null.
						return ExpectedName.Equals(args.GetLabel());
					}
					return false;
				}
			}
		}

		public sealed class KyFilter : ObjectGuard
		{
			/// <summary>
			/// Pure type test on the event itself: only ActionEvent instances and their subclasses
			/// pass.
			/// </summary>
			public KyFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ActionEvent;
			}
		}

		public sealed class JrFilter : ObjectGuard
		{
			public JrFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is CompleteEvent;
			}
		}

		public sealed class JpFilter : ObjectGuard
		{
			public JpFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is StopEvent;
			}
		}

		public sealed class KuFilter : ObjectGuard
		{
			public KuFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ValidatedActorEvent;
			}
		}

		public sealed class KxItemFilter : ObjectGuard
		{
			public KxItemFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is EntityMessage;
			}
		}

		public sealed class KxOrKyFilter : ObjectGuard
		{
			public KxOrKyFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				if (ev != null && ev is EntityMessage)
				{
					return true;
				}
				// An EntityMessage passes unconditionally. Anything else must be a TargetedEvent
				// whose GetTarget() equals SlotKind.TL, and null fails here because `is` is false
				// for null.
				return ev is TargetedEvent && SlotKind.TL == (ev as TargetedEvent).GetTarget();
			}
		}

		public sealed class KtFilter2 : ObjectGuard
		{
			public KtFilter2(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is MoveOrderEvent;
			}
		}

		public sealed class KuItemFilter : ObjectGuard
		{
			public KuItemFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is IdleEvent;
			}
		}

		public sealed class KxFilter : ObjectGuard
		{
			public KxFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is MoveEvent;
			}
		}

		public sealed class EkWrappedFilter : ObjectGuard
		{
			public EkWrappedFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				// The outer type is checked first, so the repeated `as ComponentMessage` cannot
				// give null. A ComponentMessage whose component is null fails the final `is`. The
				// wrapped filters after this one follow the same three-step test and differ only
				// in the component type.
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is Refreshed;
			}
		}

		public sealed class EpWrappedFilter : ObjectGuard
		{
			public EpWrappedFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is BatchMessage;
			}
		}

		public sealed class GpWrappedFilter : ObjectGuard
		{
			public GpWrappedFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ViewReadyMessage;
			}
		}

		public sealed class EiWrappedFilter : ObjectGuard
		{
			public EiWrappedFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is TypesAdded;
			}
		}

		public sealed class NeAttributeFilter : ObjectGuard
		{
			public NeAttributeFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				// No type checks. The event must be a ComponentMessage carrying TypesAdded, or
				// `added` is null and the next line throws. It matches when SecondaryItem is among
				// the added types.
				TypesAdded added = (ev as ComponentMessage).component as TypesAdded;
				return added.Types.Contains(typeof(SecondaryItem));
			}
		}

		public sealed class EcWrappedFilter : ObjectGuard
		{
			public EcWrappedFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ChildAttached;
			}
		}

		public sealed class ECWrappedFilter : ObjectGuard
		{
			public ECWrappedFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ElementStyled;
			}
		}

		public sealed class DpOwnerFilter : ObjectGuard
		{
			/// <summary>
			/// Stores the expected Quality in an OwnerMatcher, using the same capture pattern as
			/// GsCodeFilter.
			/// </summary>
			public DpOwnerFilter(Quality expectedOwner, RuleNode<object> child) : base(new OwnerMatcher { ExpectedOwner = expectedOwner }.Matches, child) { }
			private sealed class OwnerMatcher
			{
				public Quality ExpectedOwner;
				public bool Matches(object ev)
				{
					// Precondition: the component must be ElementStyled, otherwise `styled` is
					// null and reading Style throws.
					ElementStyled styled = (ev as ComponentMessage).component as ElementStyled;
					return ExpectedOwner == styled.Style;
				}
			}
		}

		public sealed class DpNotOwnerFilter : ObjectGuard
		{
			/// <summary>
			/// The exact complement of DpOwnerFilter for the same Quality: a message passes here
			/// precisely when it fails there.
			/// </summary>
			public DpNotOwnerFilter(Quality excludedOwner, RuleNode<object> child) : base(new NotOwnerMatcher { ExcludedOwner = excludedOwner }.Matches, child) { }
			private sealed class NotOwnerMatcher
			{
				public Quality ExcludedOwner;
				public bool Matches(object ev)
				{
					ElementStyled styled = (ev as ComponentMessage).component as ElementStyled;
					return ExcludedOwner != styled.Style;
				}
			}
		}

		public sealed class DpNameFilter : ObjectGuard
		{
			public DpNameFilter(Quality expectedOwnerType, RuleNode<object> child) : base(new OwnerNameMatcher { ExpectedOwnerType = expectedOwnerType }.Matches, child) { }
			private sealed class OwnerNameMatcher
			{
				public Quality ExpectedOwnerType;
				public bool Matches(object ev)
				{
					ElementStyled styled = (ev as ComponentMessage).component as ElementStyled;
					// Unlike DpOwnerFilter, this compares against the element's own GetKind()
					// value rather than the message's Style.
					return ExpectedOwnerType == styled.Element.GetKind();
				}
			}
		}

		public sealed class DtListFilter : ObjectGuard
		{
			public DtListFilter(ShortcutKey[] items, RuleNode<object> child) : base(new ListMatcher { Items = items }.Matches, child) { }
			private sealed class ListMatcher
			{
				public ShortcutKey[] Items;
				public bool Matches(object ev)
				{
					ElementStyled styled = (ev as ComponentMessage).component as ElementStyled;
					// The delegate given to Enumerables.a tests one key at a time against the
					// Category of the styled element's container.
					return Enumerables.a<ShortcutKey>(Items, delegate(ShortcutKey key)
					{
						// The container is cast to ModelEntity, so a container of any other type
						// raises InvalidCastException, not false.
						return key == ((ModelEntity)styled.Element.GetContainer()).Category;
					});
				}
			}
		}

		public sealed class NameTextFilter : ObjectGuard
		{
			public NameTextFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				ElementStyled styled = (ev as ComponentMessage).component as ElementStyled;
				// Both a null title and an empty title are rejected, and any other text passes.
				// The component must be ElementStyled for the cast chain to work.
				return !string.IsNullOrEmpty(styled.Element.GetContainer().Title);
			}
		}

		public sealed class EsFilter : ObjectGuard
		{
			public EsFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ItemWithTagMessage;
			}
		}

		public sealed class EgFilter : ObjectGuard
		{
			public EgFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ItemReceived;
			}
		}

		public sealed class EgModeFilter : ObjectGuard
		{
			/// <summary>
			/// Captures the wanted boolean in a ModeMatcher, using the same capture pattern as
			/// GsCodeFilter.
			/// </summary>
			public EgModeFilter(bool expectedFlag, RuleNode<object> child) : base(new ModeMatcher { ExpectedFlag = expectedFlag }.Matches, child) { }
			private sealed class ModeMatcher
			{
				public bool ExpectedFlag;
				public bool Matches(object ev)
				{
					// Turns the comparison into a flag and matches it. With ExpectedFlag true, an
					// item equal to Severity.of gives true == true and passes. With ExpectedFlag
					// false, only items not equal to Severity.of pass. The component must be
					// ItemReceived.
					return ExpectedFlag == (((ev as ComponentMessage).component as ItemReceived).Item == Severity.of);
				}
			}
		}

		public sealed class RequestHandler : ObjectActionRule
		{
			/// <summary>
			/// Host, path and method are captured in a HandlerAction, because base-constructor
			/// arguments cannot use `this`.
			/// </summary>
			public RequestHandler(global::TutorialSteps.BehaviourNode host, string path, string method) : base(new HandlerAction { Host = host, Path = path, Method = method }.Handle) { }
			private sealed class HandlerAction
			{
				public global::TutorialSteps.BehaviourNode Host;
				public string Path;
				public string Method;
				/// <summary>
				/// Ignores the event. It builds an ActionWidget from the host's scope, Path and
				/// Method, wraps it in a SceneRequest and passes it to the Dispatcher. The scope
				/// must be a ServiceLocator&lt;TrackerBase&gt; whose A() result is a Dispatcher, or
				/// the casts throw InvalidCastException.
				/// </summary>
				public void Handle(object ev)
				{
					((Dispatcher)((ServiceLocator<TrackerBase>)Host.GetScope()).A()).A(new SceneRequest(new ActionWidget(null, Host.GetScope(), Path, Method, null, null), null, null));
				}
			}
		}

		public sealed class DsListFilter : ObjectGuard
		{
			/// <summary>
			/// The event is never inspected. The result depends only on the captured scope, report
			/// options and codes as they are when the rule runs.
			/// </summary>
			public DsListFilter(ObjectContext scope, ReportOptions source, IEnumerable<uint> codes, RuleNode<object> child) : base(new ListItemMatcher { Scope = scope, Source = source, Codes = codes }.Matches, child) { }
			private sealed class ListItemMatcher
			{
				public ObjectContext Scope;
				public ReportOptions Source;
				public IEnumerable<uint> Codes;
				public bool Matches(object ev)
				{
					// The nodes come from Source.Section23().GetItem() and are read fresh on each
					// call, so changes to the report between events affect the outcome.
					return Enumerables.a<RestrictedNode>(Source.Section23().GetItem(), delegate(RestrictedNode node)
					{
						// For each node, the delegate passes the codes and the node's Id to
						// Enumerables.A, and also requires IsBlockedBy(Scope). The node is cast to
						// ModelEntity, so a node of another type throws.
						return Enumerables.A<uint>(Codes, ((ModelEntity)node).Id) && node.IsBlockedBy(Scope);
					});
				}
			}
		}

		public sealed class HhFilter : ObjectGuard
		{
			public HhFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is EventPayload;
			}
		}

		public sealed class HhCodeFilter : ObjectGuard
		{
			public HhCodeFilter(ButtonAction expectedCode, RuleNode<object> child) : base(new CodeValueMatcher { ExpectedCode = expectedCode }.Matches, child) { }
			private sealed class CodeValueMatcher
			{
				public ButtonAction ExpectedCode;
				public bool Matches(object ev)
				{
					// Precondition: the component must be EventPayload. The event is not
					// type-checked here, unlike GsCodeFilter.
					return ExpectedCode == ((ev as ComponentMessage).component as EventPayload).Category;
				}
			}
		}

		public sealed class HhNameFilter : ObjectGuard
		{
			public HhNameFilter(string expectedName, RuleNode<object> child) : base(new NameValueMatcher { ExpectedName = expectedName }.Matches, child) { }
			private sealed class NameValueMatcher
			{
				public string ExpectedName;
				public bool Matches(object ev)
				{
					// As in GsNameFilter, a null expected name throws, while a null payload name
					// simply fails.
					return ExpectedName.Equals(((ev as ComponentMessage).component as EventPayload).Name);
				}
			}
		}

		public sealed class HhTypeFilter : ObjectGuard
		{
			public HhTypeFilter(Type expectedType, RuleNode<object> child) : base(new TypeMatcher { ExpectedType = expectedType }.Matches, child) { }
			private sealed class TypeMatcher
			{
				public Type ExpectedType;
				public bool Matches(object ev)
				{
					EventPayload payload = (ev as ComponentMessage).component as EventPayload;
					// The event needs exactly one parameter whose runtime type is ExpectedType or
					// is assignable to it. Example: with ExpectedType set to a base class and
					// Parameters holding one derived instance, IsAssignableFrom returns true. Two
					// parameters, or a null array, give false. A single null parameter throws on
					// GetType().
					return payload.Parameters != null && payload.Parameters.Length == 1 && (payload.Parameters[0].GetType() == ExpectedType || ExpectedType.IsAssignableFrom(payload.Parameters[0].GetType()));
				}
			}
		}

		public sealed class EvFilter : ObjectGuard
		{
			public EvFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ItemsChanged;
			}
		}

		public sealed class KwFilter : ObjectGuard
		{
			public KwFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				// Pure type test on the event itself, with no wrapper involved.
				return ev != null && ev is DataEvent;
			}
		}

		public sealed class ExFilter : ObjectGuard
		{
			public ExFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is StyleApplied;
			}
		}

		public sealed class ExAltFilter : ObjectGuard
		{
			public ExAltFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is AppearanceApplied;
			}
		}

		public sealed class ErFilter : ObjectGuard
		{
			public ErFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ItemBatchMessage;
			}
		}

		public sealed class ErNjLuFilter : ObjectGuard
		{
			public ErNjLuFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				ItemBatchMessage message = (ev as ComponentMessage).component as ItemBatchMessage;
				// The outer delegate is applied to each unit in the batch, and the inner one to
				// each secondary node of that unit's bonus.
				return Enumerables.a<Unit>(message.items, delegate(Unit unit)
				{
					return Enumerables.a<CostedNode>(unit.GetBonus().GetSecondaryNodes(), delegate(CostedNode node)
					{
						// The inner test accepts a node whose Category differs from
						// ShortcutKey.jM. Each node is cast to ModelEntity, which throws for any
						// other type.
						return ShortcutKey.jM != ((ModelEntity)node).Category;
					});
				});
			}
		}

		public sealed class ErMemberFilter : ObjectGuard
		{
			public ErMemberFilter(EffectTable expectedMember, RuleNode<object> child) : base(new MemberMatcher { ExpectedMember = expectedMember }.Matches, child) { }
			private sealed class MemberMatcher
			{
				public EffectTable ExpectedMember;
				public bool Matches(object ev)
				{
					// Only the first unit is examined. An empty batch makes MoveNext() false, and
					// the && returns false without reading Current.
					IEnumerator<Unit> units = ((IEnumerable<Unit>)((ev as ComponentMessage).component as ItemBatchMessage).items).GetEnumerator();
					// Matches when the first unit's GetParent() equals the expected EffectTable,
					// using whatever == that type defines.
					return units.MoveNext() && ExpectedMember == units.Current.GetParent();
				}
			}
		}

		public sealed class ErNameListFilter : ObjectGuard
		{
			public ErNameListFilter(string[] names, RuleNode<object> child) : base(new NameListMatcher { Names = names }.Matches, child) { }
			private sealed class NameListMatcher
			{
				public string[] Names;
				public bool Matches(object ev)
				{
					ICollection<Unit> units = ((ev as ComponentMessage).component as ItemBatchMessage).items;
					// The summaries come from the bindings of the object Enumerables.c returns for
					// the batch's units, not from every unit. A summary must be overspent, and its
					// node's DisplayName must equal one of Names.
					bool result = Enumerables.a<CostedNode.CostSummary>(Enumerables.c<Unit>(units).bindings, delegate(CostedNode.CostSummary summary)
					{
						return summary.IsOverspent() && Enumerables.a<string>(Names, delegate(string name)
						{
							return name == summary.GetNode().DisplayName;
						});
					});
					return result;
				}
			}
		}

		public sealed class KvNameListFilter : ObjectGuard
		{
			public KvNameListFilter(string[] names, RuleNode<object> child) : base(new NameListMatcher { Names = names }.Matches, child) { }
			private sealed class NameListMatcher
			{
				public string[] Names;
				public bool Matches(object ev)
				{
					// Precondition: the event must be a ChainedActorEvent, or the cast yields null
					// and GetActor() throws. The name test is the same as in ErNameListFilter,
					// applied to the actor's bindings.
					Unit unit = (ev as ChainedActorEvent).GetActor();
					bool result = Enumerables.a<CostedNode.CostSummary>(unit.bindings, delegate(CostedNode.CostSummary summary)
					{
						return summary.IsOverspent() && Enumerables.a<string>(Names, delegate(string name)
						{
							return name == summary.GetNode().DisplayName;
						});
					});
					return result;
				}
			}
		}

		public sealed class ErRnFilter : ObjectGuard
		{
			public ErRnFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ItemMessage;
			}
		}

		public sealed class KvMemberFilter : ObjectGuard
		{
			public KvMemberFilter(EffectTable expectedMember, RuleNode<object> child) : base(new MemberMatcher { ExpectedMember = expectedMember }.Matches, child) { }
			private sealed class MemberMatcher
			{
				public EffectTable ExpectedMember;
				public bool Matches(object ev)
				{
					// Compares the actor's parent with the expected EffectTable.
					// Non-ChainedActorEvent input throws rather than failing.
					return ExpectedMember == (ev as ChainedActorEvent).GetActor().GetParent();
				}
			}
		}

		public sealed class KtFilter : ObjectGuard
		{
			public KtFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is SpawnBatchEvent;
			}
		}

		public sealed class KtCountFilter : ObjectGuard
		{
			public KtCountFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				// The event must be a SpawnBatchEvent. The filter matches only when Enumerables.B
				// over its targets returns 0.
				return 0 == Enumerables.B<Component2>((ev as SpawnBatchEvent).GetTargets());
			}
		}

		public sealed class KvFilter : ObjectGuard
		{
			public KvFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ChainedActorEvent;
			}
		}

		public sealed class ErMemberMatchFilter : ObjectGuard
		{
			public ErMemberMatchFilter(EffectTable expectedMember, RuleNode<object> child) : base(new MemberMatcher { ExpectedMember = expectedMember }.Matches, child) { }
			private sealed class MemberMatcher
			{
				public EffectTable ExpectedMember;
				public bool Matches(object ev)
				{
					ItemMessage message = (ev as ComponentMessage).component as ItemMessage;
					// Precondition: the component must be ItemMessage. The test compares the
					// item's parent, just like KvMemberFilter does for actors.
					return ExpectedMember == message.item.GetParent();
				}
			}
		}

		public sealed class ErCountFilter : ObjectGuard
		{
			public ErCountFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				ItemMessage message = (ev as ComponentMessage).component as ItemMessage;
				// Strict comparison: a value of 0 fails and 1 passes, and negative values also
				// fail.
				return 0L < message.item.GetValue();
			}
		}

		public sealed class ErNameListMatchFilter : ObjectGuard
		{
			public ErNameListMatchFilter(string[] names, RuleNode<object> child) : base(new NameListMatcher { Names = names }.Matches, child) { }
			private sealed class NameListMatcher
			{
				public string[] Names;
				public bool Matches(object ev)
				{
					// Same overspent-and-name test as ErNameListFilter, applied to the bindings of
					// the message's single item.
					Unit unit = ((ev as ComponentMessage).component as ItemMessage).item;
					bool result = Enumerables.a<CostedNode.CostSummary>(unit.bindings, delegate(CostedNode.CostSummary summary)
					{
						return summary.IsOverspent() && Enumerables.a<string>(Names, delegate(string name)
						{
							return name == summary.GetNode().DisplayName;
						});
					});
					return result;
				}
			}
		}

		public sealed class NjMemberFilter : ObjectGuard
		{
			public NjMemberFilter(EffectTable expectedMember, RuleNode<object> child) : base(new MemberMatcher { ExpectedMember = expectedMember }.Matches, child) { }
			private sealed class MemberMatcher
			{
				public EffectTable ExpectedMember;
				public bool Matches(object ev)
				{
					// The navigator wraps the payload, so slot 0 must be a Unit. Anything else becomes
					// null under `as` and throws on GetParent. The same holds for the other Nj filters
					// below.
					Unit unit = ((ev as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
					return ExpectedMember == unit.GetParent();
				}
			}
		}

		public sealed class NjTypeFilter : ObjectGuard
		{
			public NjTypeFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				Unit unit = ((ev as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
				// Passes when the owner of the unit's bonus is a Block, or a subclass of it. A
				// null owner fails because `is` is false for null.
				return unit.GetBonus().GetOwner() is Block;
			}
		}

		public sealed class NjIdListFilter : ObjectGuard
		{
			public NjIdListFilter(uint[] ids, RuleNode<object> child) : base(new IdListMatcher { Ids = ids }.Matches, child) { }
			private sealed class IdListMatcher
			{
				public uint[] Ids;
				public bool Matches(object ev)
				{
					Unit unit = ((ev as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
					return Enumerables.a<uint>(Ids, delegate(uint id)
					{
						// The bonus is cast to ModelEntity, which throws for other types.
						// Otherwise the delegate compares each configured id with that bonus's Id.
						return id == ((ModelEntity)unit.GetBonus()).Id;
					});
				}
			}
		}

		public sealed class NjCodeFilter : ObjectGuard
		{
			public NjCodeFilter(uint expectedCode, RuleNode<object> child) : base(new CodeMatcher { ExpectedCode = expectedCode }.Matches, child) { }
			private sealed class CodeMatcher
			{
				public uint ExpectedCode;
				public bool Matches(object ev)
				{
					Unit unit = ((ev as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
					// The delegate tests each child of the unit's bonus, requiring its ModelEntity
					// Id to equal ExpectedCode.
					return Enumerables.a<RequirementNode>(unit.GetBonus().Children(), delegate(RequirementNode node)
					{
						return ((ModelEntity)node).Id == ExpectedCode;
					});
				}
			}
		}

		public sealed class NjNameListFilter : ObjectGuard
		{
			public NjNameListFilter(ObjectContext context, string[] names, RuleNode<object> child) : base(new NameListMatcher { Names = names }.Matches, child) { }
			private sealed class NameListMatcher
			{
				public string[] Names;
				public bool Matches(object ev)
				{
					// Only the names are captured. The result depends only on the first payload
					// slot's bindings and the same overspent-and-name test used by the Er and Kv
					// name filters.
					Unit unit = ((ev as PayloadEventArgs).GetPayload() as object[])[0] as Unit;
					bool result = Enumerables.a<CostedNode.CostSummary>(unit.bindings, delegate(CostedNode.CostSummary summary)
					{
						return summary.IsOverspent() && Enumerables.a<string>(Names, delegate(string name)
						{
							return name == summary.GetNode().DisplayName;
						});
					});
					return result;
				}
			}
		}

		public sealed class EiItemFilter : ObjectGuard
		{
			public EiItemFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				// Type test for TypesRemoved components. The TypeArgFilter family below reads the
				// removed types from this same component.
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is TypesRemoved;
			}
		}

		public abstract partial class TypeArgFilter<T> : ObjectGuard where T : QuantifiedNode
		{
			/// <summary>
			/// Static members of a generic class are separate for each closed type, so each T gets
			/// its own Matches, and that Matches tests typeof(T).
			/// </summary>
			protected TypeArgFilter(RuleNode<object> rule) : base(Matches, rule) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				TypesRemoved removed = (ev as ComponentMessage).component as TypesRemoved;
				// Precondition: the event must be a ComponentMessage carrying TypesRemoved. It
				// matches when the removed types contain typeof(T).
				return removed.Types.Contains(typeof(T));
			}
		}

		/// <summary>
		/// Fixes T to Placement, so the filter passes when Placement is among the removed types.
		/// </summary>
		public sealed class NkTypeFilter : TypeArgFilter<Placement>
		{
			public NkTypeFilter(App.Threading.RuleNode<object> rule) : base(rule)
			{
			}
		}

		public sealed class EjFilter : ObjectGuard
		{
			public EjFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ReferenceAdded;
			}
		}

		public sealed class HhWrapperFilter : ObjectGuard
		{
			public HhWrapperFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is ScreenRequest;
			}
		}

		public sealed class ExNmFilter : ObjectGuard
		{
			public ExNmFilter(Mode expectedValue, RuleNode<object> child) : base(new NmMatcher { ExpectedValue = expectedValue }.Matches, child) { }
			private sealed class NmMatcher
			{
				public Mode ExpectedValue;
				public bool Matches(object ev)
				{
					// Compares ExpectedValue with the container returned by the element of an
					// AppearanceApplied component. Any other component leaves the cast null, and
					// the call throws.
					return ExpectedValue == ((ev as ComponentMessage).component as AppearanceApplied).Element.GetContainer();
				}
			}
		}

		public sealed class EtFilter : ObjectGuard
		{
			public EtFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is GroupAssigned;
			}
		}

		public sealed class EtNbFilter : ObjectGuard
		{
			public EtNbFilter(PurchaseStatus expectedValue, RuleNode<object> child) : base(new NbMatcher { ExpectedValue = expectedValue }.Matches, child) { }
			private sealed class NbMatcher
			{
				public PurchaseStatus ExpectedValue;
				public bool Matches(object ev)
				{
					// Precondition: the component must be GroupAssigned. It matches when that
					// component's Kind equals the captured PurchaseStatus.
					return ExpectedValue == ((ev as ComponentMessage).component as GroupAssigned).Kind;
				}
			}
		}

		public sealed class EuFilter : ObjectGuard
		{
			public EuFilter(RuleNode<object> child) : base(Matches, child) { }
			private static Func<object, bool> predicate;
			private static bool Matches(object ev)
			{
				return ev != null && ev is ComponentMessage && (ev as ComponentMessage).component is StatusChanged;
			}
		}

		public sealed class EuNcFilter : ObjectGuard
		{
			public EuNcFilter(PurchaseStatus expectedValue, RuleNode<object> child) : base(new NcMatcher { ExpectedValue = expectedValue }.Matches, child) { }
			private sealed class NcMatcher
			{
				public PurchaseStatus ExpectedValue;
				public bool Matches(object ev)
				{
					// Same shape as EtNbFilter, but it reads Status from a StatusChanged
					// component.
					return ExpectedValue == ((ev as ComponentMessage).component as StatusChanged).Status;
				}
			}
		}

		public sealed class SetCodeHandler : ObjectActionRule
		{
			public SetCodeHandler(string value, global::TutorialSteps.BehaviourNode host) : base(new CodeSetAction { Value = value, Host = host }.Apply) { }
			private sealed class CodeSetAction
			{
				public string Value;
				public global::TutorialSteps.BehaviourNode Host;
				public void Apply(object ev)
				{
					// Ignores the event and passes the captured string to A on the host scope's
					// Lookups(). The host is read on every call, not at construction.
					Host.GetScope().Lookups().A(Value);
				}
			}
		}

		public sealed class NoOpHandler : ObjectActionRule
		{
			/// <summary>
			/// Gives a rule slot an action that does nothing with the event it receives.
			/// </summary>
			public NoOpHandler() : base(Apply) { }
			private static Action<object> action;
			private static void Apply(object ev)
			{
			}
		}

		public sealed class ScriptHandler : ObjectActionRule
		{
			public ScriptHandler(RuleBase host) : base(new ScriptAction { Host = host }.Apply) { }
			private sealed class ScriptAction
			{
				public RuleBase Host;
				/// <summary>
				/// Ignores the event and sends a new SceneStateMarkerA each time. Host.A() must
				/// return a Dispatcher, or the cast throws InvalidCastException.
				/// </summary>
				public void Apply(object ev)
				{
					((Dispatcher)Host.A()).A(new SceneStateMarkerA());
				}
			}
		}

		public sealed class ScriptGsHandler : ObjectActionRule
		{
			public ScriptGsHandler(RuleBase host) : base(new ScriptGsAction { Host = host }.Apply) { }
			private sealed class ScriptGsAction
			{
				public RuleBase Host;
				/// <summary>
				/// Identical to ScriptHandler except that it sends a new SceneStateMarkerB instead.
				/// </summary>
				public void Apply(object ev)
				{
					((Dispatcher)Host.A()).A(new SceneStateMarkerB());
				}
			}
		}
	}
}
