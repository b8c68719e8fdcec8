/*
 * Manages path-following units, each keyed by a ProducerEffect. Spawn starts an asynchronous
 * prefab load. When it finishes, CreateUnit places the unit on a random two-cell path over a
 * GridPartition, gets a behaviour from the unit's character controller, stores the body in the
 * presenter's context and starts the behaviour. For each effect it keeps one current behaviour and
 * a FIFO queue; Update ticks the queue head if there is one, otherwise the current behaviour. The
 * finished callback dequeues and then starts the next queued item or resets the current one.
 * ExtendPath continues a path across the grid until it reaches a cell with 1, 3 or 4 neighbours,
 * and RebuildGrid re-places units that are no longer on the grid.
 */
namespace App.Actions
{
    using Algorithms;
    using App.Core;
    using App.Scenes;
    using App.Threading;
    using App.Views;
    using Common2;
    using Configuration;
    using Game2;
    using Handlers;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using static LifeViewMonoBehaviour;
    using Logging;
    using Nodes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Text2;
    using global::Views;

    public sealed class ButterflyController : IPlayfieldListener
    {
        public ButterflyController(ISession session, IAnimationSink animationSink)
        {
            // Both delegates are built once, so every behaviour created through CreateBehaviour
            // receives the same instances.
            this.pathProvider += new Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath>(this.ExtendPath);
            this.behaviourFinished += new Action<ITransformSource>(this.OnBehaviourFinished);
            this.presenter = session.GetName();
            this.animationSink = animationSink;
            // The grid exists from construction onward, so RandomPath and ExtendPath can rely on
            // it.
            this.RebuildGrid();
        }

        internal void RequestRefresh()
        {
            // Only sets a flag; the rebuild happens on the next Refresh call.
            this.refreshRequested = true;
        }

        internal void Spawn(ProducerEffect effect, string behaviour)
        {
            AssetLoader loader = this.presenter.Store();
            string[] assets = new string[] { Messages2.UnitPrefabPath() + effect.GetKind().AssetName };
            // The effect and behaviour name go along as callback arguments, and OnAssetsLoaded
            // reads them back as a pair.
            IStreamReader load = loader.LoadAssets<UnityEngine.GameObject>(assets, new Callback<UnityEngine.GameObject>(this.OnAssetsLoaded), new object[] { effect, behaviour }, true);
            // Dictionary.Add throws if this effect already has a pending load, so an effect can be
            // spawned again only after its load finishes or is despawned.
            this.loads.Add(effect, load);
        }

        /// <summary>
        /// Handles both a live unit and a load that is still pending, so calling it at either stage
        /// removes everything held for the effect.
        /// </summary>
        internal void Despawn(ProducerEffect effect)
        {
            if (this.behaviours.ContainsKey(effect))
            {
                ITransformSource source = this.behaviours[effect];
                // The node is taken out of the presenter's context and the body removed before the
                // effect's entries are dropped.
                this.presenter.Context().Extract((QuantifiedNode) source.GetPosition().input);
                source.GetPosition().focus.Remove4();
                this.behaviours.Remove(effect);
                this.queues.Remove(effect);
            }
            if (this.loads.ContainsKey(effect))
            {
                IStreamReader load = this.loads[effect];
                // The pending reader gets ReadLine(true) and is forgotten.
                load.ReadLine(true);
                this.loads.Remove(effect);
            }
        }

        /// <summary>
        /// The new behaviour reuses the previous CameraFollowState, so position and path carry
        /// over; if items are queued it waits, and OnBehaviourFinished resets it once the queue
        /// empties.
        /// </summary>
        internal void Replace(ProducerEffect effect, string behaviour)
        {
            if (this.behaviours.ContainsKey(effect))
            {
                ITransformSource previous = this.behaviours[effect];
                previous.Rotate();
                this.behaviours[effect] = this.CreateBehaviour(effect, previous.GetPosition(), behaviour);
                if (this.queues[effect].Count == 0)
                {
                    this.behaviours[effect].Reset();
                }
            }
        }

        /// <summary>
        /// Rotate clears the previous behaviour's state, and the queued one shares its
        /// CameraFollowState; it starts at once only when it is the sole entry, otherwise it waits
        /// behind the current head.
        /// </summary>
        internal void Enqueue(ProducerEffect effect, string behaviour)
        {
            if (this.behaviours.ContainsKey(effect))
            {
                ITransformSource previous = this.behaviours[effect];
                previous.Rotate();
                ITransformSource queued = this.CreateBehaviour(effect, previous.GetPosition(), behaviour);
                this.queues[effect].Enqueue(queued);
                if (1 == this.queues[effect].Count)
                {
                    this.StartQueued(queued);
                }
            }
        }

        internal void Refresh()
        {
            if (this.refreshRequested)
            {
                this.RebuildGrid();
            }
        }

        /// <summary>
        /// Rebuilding can drop cells, so each unit's remaining path from its current progress is
        /// checked against the new cells. A unit that is off the grid gets a random two-cell path
        /// at random progress.
        /// </summary>
        private void RebuildGrid()
        {
            this.grid = new GridPartition(((TrackerBase) this.presenter).Context());
            // ToList takes a snapshot of the behaviours before the loop.
            foreach (ITransformSource source in this.behaviours.Values.ToList<ITransformSource>())
            {
                bool onGrid = source.GetPosition().view.ContainsFrom(source.GetPosition().zoomSpeed, this.grid.Cells);
                if (!onGrid)
                {
                    WeightedPath path = this.RandomPath();
                    ClientConfig[] points = new ClientConfig[path.GetPoints().Length];
                    for (int i = 0; i < path.GetPoints().Length; i++)
                    {
                        GridPartition.GridCell cell = path.GetPoints()[i];
                        points.SetValue(new ClientConfig((float) cell.X(), 0f, (float) cell.Y()), i);
                    }
                    source.GetPosition().zoom = new Polyline(points);
                    source.GetPosition().view = path;
                    source.GetPosition().zoomSpeed = UnityEngine.Random.value;
                }
            }
        }

        private void OnAssetsLoaded(Dictionary<string, UnityEngine.GameObject> assets, object[] args)
        {
            if (this.grid == null)
            {
                this.Refresh();
            }
            // args is a flat list of [effect, behaviour, effect, behaviour, …] matched to assets
            // in order, and index advances two per asset; with one asset, effect = args[0] and
            // behaviour = args[1].
            int index = 0;
            foreach (UnityEngine.GameObject asset in assets.Values)
            {
                ProducerEffect effect = args[index] as ProducerEffect;
                string behaviour = args[++index] as string;
                // The loaded prefab is expected to carry a ButterflyBody component.
                ButterflyBody body = asset.GetComponent(typeof(ButterflyBody)) as ButterflyBody;
                this.CreateUnit(body, effect, behaviour);
                this.loads.Remove(effect);
                index++;
            }
        }

        private void CreateUnit(ButterflyBody body, ProducerEffect effect, string behaviour)
        {
            // Starting progress is random in 0–1, so units begin at different spots along their
            // first segment.
            WeightedPath path = this.RandomPath();
            ClientConfig[] points = new ClientConfig[path.GetPoints().Length];
            for (int i = 0; i < path.GetPoints().Length; i++)
            {
                GridPartition.GridCell cell = path.GetPoints()[i];
                points.SetValue(new ClientConfig((float) cell.X(), 0f, (float) cell.Y()), i);
            }
            CameraFollowState state = new CameraFollowState {
                characterController = UnityComponentHelper.FindComponentRecursively<CharacterControllerDefaultBase>(body.GetTransform(), true),
                input = effect,
                focus = body,
                zoom = new Polyline(points),
                view = path,
                zoomSpeed = UnityEngine.Random.value
            };
            // A state that is not ready is never registered, and since its load entry is already
            // removed, the loaded body is not tracked.
            if (state.IsReady())
            {
                this.behaviours.Add(state.input, this.CreateBehaviour(state.input, state, behaviour));
                // Every behaviour gets a queue, because Update and OnBehaviourFinished index
                // queues by each behaviour's input.
                this.queues.Add(state.input, new Queue<ITransformSource>());
                this.presenter.Context().Store((QuantifiedNode) state.input, state.focus);
                state.focus.AttachToContainer(this.animationSink);
                this.behaviours[state.input].Reset();
            }
        }

        internal ITransformSource CreateBehaviour(ProducerEffect effect, CameraFollowState state, string behaviour)
        {
            ViewCustomDataSet set = new ViewCustomDataSet();
            set[Messages2.FinishedCallbackKey()] = this.behaviourFinished;
            set[Messages2.PathProviderKey()] = this.pathProvider;
            // The character controller chooses the concrete behaviour from the behaviour name and
            // reads its callbacks from the data set by key.
            return state.characterController.CreateBehaviour(state, behaviour, set);
        }

        internal void StartQueued(ITransformSource queued)
        {
            // Move exits the effect's current behaviour, and after Replace or Enqueue that
            // behaviour has already been rotated; then the queued one is entered.
            this.behaviours[queued.GetPosition().input].Move();
            queued.Reset();
        }

        private WeightedPath RandomPath()
        {
            // Needs a non-empty grid in which every cell has a neighbour; Range(0, 0) returns 0,
            // and indexing an empty neighbour array throws.
            GridPartition.GridCell start = this.grid.Cells[UnityEngine.Random.Range(0, this.grid.Cells.Length)];
            GridPartition.GridCell next = this.grid.CellAt(((IGridNode) start).Neighbors()[UnityEngine.Random.Range(0, ((IGridNode) start).Neighbors().Length)]);
            return new WeightedPath(new GridPartition.GridCell[] { start, next });
        }

        private WeightedPath ExtendPath(WeightedPath path, GridPartition.GridCell last, GridPartition.GridCell previous)
        {
            // Only the path's length matters here; with fewer than two points the result is null.
            if ((path.GetPoints() != null) && (1 < path.GetPoints().Length))
            {
                List<GridPartition.GridCell> cells = new List<GridPartition.GridCell>();
                GridPartition.GridCell current = this.grid.CellOf(last);
                GridPartition.GridCell before = this.grid.CellOf(previous);
                cells.Add(current);
                // The delegate is created once but reads current and before as captured variables,
                // so each call sees the latest pair.
                Func<GridPartition.GridCell> nextCell = null;
                // Paths are capped at 10 cells, counting the starting cell.
                int maxLength = 10;
                while (cells.Count < maxLength)
                {
                    if (nextCell == null)
                    {
                        nextCell = delegate {
                            // A dead end with one neighbour forces stepping back; otherwise the
                            // cell just left is excluded.
                            if (((IGridNode) current).Neighbors().Length == 1)
                            {
                                return this.grid.CellAt(((IGridNode) current).Neighbors()[0]);
                            }
                            int[] neighbors = ((IGridNode) current).Neighbors();
                            // In a two-neighbour corridor only the onward neighbour is left; at a
                            // junction one of the other neighbours is chosen at random.
                            int index = MathUtil.PickRandom<int>(Enumerables.Where<int>(neighbors, new Func<int, bool>(neighbor => neighbor != ((IGridNode) before).Index())));
                            return this.grid.CellAt(index);
                        };
                    }
                    GridPartition.GridCell cell = nextCell();
                    cells.Add(cell);
                    // The starting cell is never tested, so a first step onto a junction or dead
                    // end gives a two-cell path.
                    if (this.IsEndpoint(cell))
                    {
                        break;
                    }
                    current = cells[cells.Count - 1];
                    before = cells[cells.Count - 2];
                }
                return new WeightedPath(cells.ToArray());
            }
            return null;
        }

        private bool IsEndpoint(GridPartition.GridCell cell)
        {
            // Two-neighbour corridor cells continue the path; dead ends and three- or four-way
            // junctions end it.
            return (((((IGridNode) cell).Neighbors().Length == 1) || (((IGridNode) cell).Neighbors().Length == 3)) || (((IGridNode) cell).Neighbors().Length == 4));
        }

        internal void Update(float elapsed)
        {
            foreach (ITransformSource source in this.behaviours.Values)
            {
                if (source.GetPosition().IsReady())
                {
                    if (0 < this.queues[source.GetPosition().input].Count)
                    {
                        // A queued behaviour takes over the unit's ticks while the current one
                        // pauses.
                        this.queues[source.GetPosition().input].Peek().Scale(elapsed);
                    }
                    else
                    {
                        source.Scale(elapsed);
                    }
                }
            }
        }

        /// <summary>
        /// Behaviours call this through the finished callback, and effects that have already been
        /// despawned are ignored.
        /// </summary>
        internal void OnBehaviourFinished(ITransformSource finished)
        {
            if (this.queues.ContainsKey(finished.GetPosition().input))
            {
                finished.Rotate();
                // The head is dequeued regardless of which behaviour finished, and the queue must
                // not be empty.
                this.queues[finished.GetPosition().input].Dequeue();
                if (0 < this.queues[finished.GetPosition().input].Count)
                {
                    this.StartQueued(this.queues[finished.GetPosition().input].Peek());
                }
                else
                {
                    this.behaviours[finished.GetPosition().input].Reset();
                }
            }
        }

        private readonly ContactPresenter presenter;
        private readonly IAnimationSink animationSink;
        private readonly Func<WeightedPath, GridPartition.GridCell, GridPartition.GridCell, WeightedPath> pathProvider;
        private readonly Action<ITransformSource> behaviourFinished;
        private GridPartition grid;
        private bool refreshRequested;
        /// <summary>
        /// Current behaviour per effect; a unit exists only while it has an entry here.
        /// </summary>
        private readonly Dictionary<ProducerEffect, ITransformSource> behaviours = new Dictionary<ProducerEffect, ITransformSource>();
        /// <summary>
        /// FIFO of queued behaviours per effect; only the head is ticked.
        /// </summary>
        private readonly Dictionary<ProducerEffect, Queue<ITransformSource>> queues = new Dictionary<ProducerEffect, Queue<ITransformSource>>();
        /// <summary>
        /// Loads in flight, removed on completion or on Despawn.
        /// </summary>
        private readonly Dictionary<ProducerEffect, IStreamReader> loads = new Dictionary<ProducerEffect, IStreamReader>();
    }
}
