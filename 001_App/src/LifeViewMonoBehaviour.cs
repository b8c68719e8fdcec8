/*
 * Holds Unity components and helpers nested in LifeViewMonoBehaviour for sprite display, character
 * animation, ray picking and view refresh. CoroutineWorkerRunner turns a CoroutineTask into a
 * coroutine that binds the worker to its owner between waits chosen by the owner's priority.
 * TileSpriteBase and AnimationFrameSequenceBase rewrite a quad's position and UVs to flip it or to
 * play timed frames. CharacterDisplayObjectBase plays eight-direction atlas animations on two
 * layers and reports moves and turns to listeners and to its owner. CharacterControllerDefaultBase
 * picks a behaviour by type name and flips a bone animation as the velocity changes; the three
 * collider bases register with RayPicker while enabled and answer ray picks, and RefreshableBase
 * subscribes a view to the preload event of a parent DialogueBase.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Life.Unity.Utility;
using Life.Unity.Application;
using Life.Unity.Model;
using Game2;
using TutorialSteps;
using App.Core;
using App.Scenes;
using App.Views;
using App.Threading;
using App.Actions;

public partial class LifeViewMonoBehaviour
{
    /// <summary>
    /// Runs CoroutineTask workers as Unity coroutines. Each worker's owner is cast to a
    /// CoroutineScheduler, and that scheduler's Priority decides which kind of wait comes between
    /// steps.
    /// </summary>
    internal static class CoroutineWorkerRunner
    {
        /// <summary>
        /// Worker states are compared with this value as integers; any state numerically at or
        /// above it ends the worker's loop.
        /// </summary>
        private const int CompletedState = 4;

        /// <summary>
        /// Yields at most one Unity wait instruction, chosen by Priority, and then ends; a priority
        /// not listed here ends at once without yielding anything.
        /// </summary>
        public static IEnumerator CreatePoolCoroutine(CoroutineScheduler pool)
        {
            switch (pool.Priority)
            {
                // Yielding null resumes the caller on the next frame.
                case CoroutineScheduler.WorkPriority.Never:
                    yield return null;
                    break;
                case CoroutineScheduler.WorkPriority.High:
                    // Interval is read when this step runs and is counted in scaled game time.
                    yield return new UnityEngine.WaitForSeconds(pool.Interval);
                    break;
                case CoroutineScheduler.WorkPriority.Low:
                    yield return new UnityEngine.WaitForEndOfFrame();
                    break;
                case CoroutineScheduler.WorkPriority.Normal:
                    // Resumes after the next physics fixed-update step.
                    yield return new UnityEngine.WaitForFixedUpdate();
                    break;
                default:
                    yield break;
            }
        }

        public static IEnumerator CreateWorkerCoroutine(CoroutineTask worker)
        {
            // The pool iterator is built once, before the loop, and stepped on each pass rather
            // than rebuilt. The cast needs the worker's owner to be a CoroutineScheduler; any
            // other owner throws InvalidCastException.
            var iter = CreatePoolCoroutine((CoroutineScheduler)worker.Owner());

            while ((int)worker.State() < CompletedState)
            {
                // Bind is called on every pass, before the wait, so the owner receives the worker
                // once per step until the state reaches CompletedState.
                worker.Owner().Bind(worker);
                iter.MoveNext();
                yield return iter.Current;
            }

            yield break;
        }
    }

    /// <summary>
    /// Mirrors a quad horizontally. Character 0 shows the mesh as it was first seen; any other
    /// value flips its x position and its UV columns.
    /// </summary>
    public abstract class TileSpriteBase : UnityEngine.MonoBehaviour
    {
        protected UnityEngine.Vector3 originalPosition;
        protected UnityEngine.Vector2[] originalUVs;

        public virtual void ApplyFrame(byte character)
        {
            UnityEngine.Mesh mesh = UnityComponentHelper.FindComponent<UnityEngine.MeshFilter>(this, true).mesh;

            // The first call saves the untouched local position and UVs, and later calls mirror
            // from these saved values, so flipping twice in a row never accumulates.
            if (originalUVs == null)
            {
                originalPosition = transform.localPosition;
                originalUVs = mesh.uv;
            }

            ApplyPosition(character);

            ApplyUVs(character);
        }

        protected virtual void ApplyPosition(byte character)
        {
            // Only x is negated, around the parent's origin, while y and z stay. With
            // originalPosition (2, 1, 0) and a nonzero character the object moves to (-2, 1, 0).
            transform.localPosition = new UnityEngine.Vector3(originalPosition.x * (character == 0 ? 1f : -1f), originalPosition.y, originalPosition.z);
        }

        protected virtual void ApplyUVs(byte character)
        {
            UnityEngine.Mesh mesh = UnityComponentHelper.FindComponent<UnityEngine.MeshFilter>(this, true).mesh;

            if (character == 0)
            {
                mesh.uv = originalUVs;
            }
            else
            {
                // The clone keeps every y value, and only x is taken from the mirror-image index
                // of originalUVs rather than from the current mesh. With four UVs whose x values
                // are 0, 1, 0, 1, the result reads 1, 0, 1, 0.
                UnityEngine.Vector2[] mirroredUvs = originalUVs.Clone() as UnityEngine.Vector2[];

                for (int i = 0; i < originalUVs.Length; i++)
                {
                    mirroredUvs[i].x = originalUVs[originalUVs.Length - 1 - i].x;
                }

                mesh.uv = mirroredUvs;
            }
        }
    }

    /// <summary>
    /// Plays a fixed list of UV rectangles on the mesh as a looping frame animation, with the same
    /// flip switch as TileSpriteBase.
    /// </summary>
    public abstract class AnimationFrameSequenceBase : TileSpriteBase
    {
        /// <summary>
        /// One frame: the texture-space rectangle UVs, shown for Duration seconds.
        /// </summary>
        [Serializable]
        public class Frame
        {
            public UnityEngine.Rect UVs;
            public float Duration;
            public string Name;
        }

        /// <summary>
        /// Must hold at least one entry, because Start shows frame 0 and Update wraps the index by
        /// its length.
        /// </summary>
        public Frame[] Frames;

        private int frameIndex = 0;
        private float nextFrameTime;
        /// <summary>
        /// The last character passed to ApplyFrame; ShowFrame reads it to decide whether left and
        /// right are swapped.
        /// </summary>
        private byte flipped = 0;

        void Start()
        {
            ShowFrame(0);
        }

        void Update()
        {
            // Frames advance only while the renderer is visible. An off-screen sprite holds its
            // current frame, and once visible again past nextFrameTime it steps just one frame.
            if (UnityEngine.Time.time > nextFrameTime && this.renderer.isVisible)
            {
                // The pre-incremented index is wrapped by Frames.Length, and ShowFrame stores the
                // wrapped value, so frameIndex stays inside Frames; with three frames, index 2
                // steps to 0.
                ShowFrame(++frameIndex % Frames.Length);
            }
        }

        public override void ApplyFrame(byte character)
        {
            // flipped is set before the base call because the base calls ApplyUVs, which this
            // class routes to ShowFrame, and ShowFrame reads flipped.
            flipped = character;

            base.ApplyFrame(character);
        }

        protected override void ApplyUVs(byte character)
        {
            // The current frame is redrawn with the new flip state; the UVs the base saved are not
            // used here.
            ShowFrame(frameIndex);
        }

        private void ShowFrame(int index)
        {
            frameIndex = index;

            UnityEngine.Mesh mesh = UnityComponentHelper.FindComponent<UnityEngine.MeshFilter>(this, true).mesh;
            Frame frame = Frames[frameIndex];

            // An eight-vertex mesh is treated as two quads that each get the same four UV corners;
            // any other vertex count gets a single set of four. Corners run top-left, top-right,
            // bottom-left, bottom-right, and the flipped case swaps xMin and xMax.
            if (mesh.vertices.Length == 8)
            {
                if (flipped == 0)
                {
                    mesh.uv = new UnityEngine.Vector2[]
                    {
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMin),
                    };
                }
                else
                {
                    mesh.uv = new UnityEngine.Vector2[]
                    {
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMin),
                    };
                }
            }
            else
            {
                if (flipped == 0)
                {
                    mesh.uv = new UnityEngine.Vector2[]
                    {
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMin)
                    };
                }
                else
                {
                    mesh.uv = new UnityEngine.Vector2[]
                    {
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMax),
                        new UnityEngine.Vector2(frame.UVs.xMax, frame.UVs.yMin),
                        new UnityEngine.Vector2(frame.UVs.xMin, frame.UVs.yMin)
                    };
                }
            }

            // The next change is timed from now, so after a long stall only one frame is shown
            // rather than several being skipped to catch up.
            nextFrameTime = UnityEngine.Time.time + frame.Duration;
        }
    }

    /// <summary>
    /// An eight-direction sprite character built from atlas SpriteSheets. A main layer plays
    /// looping clips and an overlay layer plays one-shot clips, and position and facing are driven
    /// through ButterflyBody.
    /// </summary>
    public abstract class CharacterDisplayObjectBase : UnityEngine.MonoBehaviour, ButterflyBody
    {
        /// <summary>
        /// Plays one SpriteSheet on the shared MeshFilter and MeshRenderer, one atlas sprite per
        /// frame, using the sheet entry for the direction it is given.
        /// </summary>
        private class Layer
        {
            private enum State
            {
                STOPPED,
                PAUSED,
                PLAYING
            }

            private float frameDuration;
            private int frameIndex;
            private float nextFrameTime;
            private UnityEngine.Mesh meshA;
            private UnityEngine.Mesh meshB;
            private UnityEngine.MeshFilter meshFilter;
            private UnityEngine.Renderer meshRenderer;

            private State state;
            /// <summary>
            /// Multicast listeners that receive a frame name each time ShowFrame shows a sprite
            /// that has one.
            /// </summary>
            private System.Action<string> frameNameCallback;

            private SpriteSheet currentAnimation;

            public SpriteSheet GetCurrentAnimation()
            {
                return currentAnimation;
            }

            private void SetCurrentAnimation(SpriteSheet value)
            {
                currentAnimation = value;
            }

            public void AddFrameListener(System.Action<string> value)
            {
                frameNameCallback += value;
            }

            public void RemoveFrameListener(System.Action<string> value)
            {
                frameNameCallback -= value;
            }

            /// <summary>
            /// deltaTime becomes the fixed duration of every frame. Both layers of a character
            /// write to the same MeshFilter and MeshRenderer found on gameObject.
            /// </summary>
            public Layer(UnityEngine.GameObject gameObject, float deltaTime)
            {
                frameDuration = deltaTime;
                meshFilter = UnityGameObjectHelper.FindComponent<UnityEngine.MeshFilter>(gameObject, true);
                meshRenderer = UnityGameObjectHelper.FindComponent<UnityEngine.MeshRenderer>(gameObject, true);
                meshA = UnityMeshHelper.CreateSimpleMesh();
                meshB = UnityMeshHelper.CreateSimpleMesh();
            }

            /// <summary>
            /// True only while an animation is set, the state is PLAYING and the frame index is
            /// still inside the sprite list for facing. A finished one-shot is STOPPED and so
            /// returns false.
            /// </summary>
            public bool CanPlay(Direction facing)
            {
                return null != GetCurrentAnimation() && State.PLAYING == state && frameIndex < GetCurrentAnimation().Entries[(int)facing].Atlas.spriteList.Count;
            }

            /// <summary>
            /// Resumes from the stored frameIndex, so Pause followed by Play2 continues where the
            /// animation left off.
            /// </summary>
            public void Play2(Direction direction)
            {
                state = State.PLAYING;
                ShowFrame(frameIndex, direction);
            }

            public void StartAnimation(SpriteSheet value, Direction direction)
            {
                // Stop runs first so that frameIndex is reset to zero, and every new animation
                // starts on its first sprite.
                Stop();
                state = State.PLAYING;
                SetCurrentAnimation(value);
                ShowFrame(frameIndex, direction);
            }

            public void Pause()
            {
                state = State.PAUSED;
            }

            public void Stop()
            {
                state = State.STOPPED;
                frameIndex = 0;
                nextFrameTime = 0f;
            }

            public void Update(float detla, Direction direction)
            {
                // Needs a current animation. When the clock passes nextFrameTime, ONCE clips stop
                // after their last sprite and all other clips wrap: with four sprites and
                // frameIndex 3, a ONCE clip stops, while a looping clip shows sprite 0.
                if (UnityEngine.Time.time > nextFrameTime)
                {
                    int nextSpriteOffset = this.frameIndex + 1;

                    if (AnimationWrapMode.ONCE == GetCurrentAnimation().WrapMode && nextSpriteOffset >= GetCurrentAnimation().Entries[(int)direction].Atlas.spriteList.Count)
                    {
                        Stop();
                        return;
                    }

                    ShowFrame(nextSpriteOffset % GetCurrentAnimation().Entries[(int)direction].Atlas.spriteList.Count, direction);
                }
            }

            private void ShowFrame(int spriteOffset, Direction direction)
            {
                // With no animation set, the frame index and timer are left unchanged.
                if (null == GetCurrentAnimation())
                {
                    return;
                }

                this.frameIndex = spriteOffset;

                // Sprites for the four directions from NORTH to SOUTHEAST are built mirrored; the
                // other four are built as stored in the atlas.
                bool mirroredSprite = (
                    Direction.NORTH == direction ||
                    Direction.NORTHEAST == direction ||
                    Direction.EAST == direction ||
                    Direction.SOUTHEAST == direction);

                UIAtlas atlas = GetCurrentAnimation().Entries[(int)direction].Atlas;
                UISpriteData atlasSprite = atlas.spriteList[frameIndex];
                // Before any mesh is assigned, the sprite is built into meshA; once the filter
                // holds a mesh, meshB is used from then on.
                UnityEngine.Mesh updatedMesh = UnityMeshHelper.CreateMeshFromSpriteData(atlas, atlasSprite, mirroredSprite, meshFilter.sharedMesh ? meshB : meshA);
                UnityEngine.Material updatedMaterial = atlas.spriteMaterial;

                meshFilter.sharedMesh = updatedMesh;
                meshRenderer.sharedMaterial = updatedMaterial;

                nextFrameTime = UnityEngine.Time.time + frameDuration;

                // Listeners hear about a frame only when GetName returns a name for that sprite
                // index.
                if (null != frameNameCallback)
                {
                    string animationName = GetCurrentAnimation().GetName(spriteOffset);

                    if (null != animationName)
                    {
                        frameNameCallback(animationName);
                    }
                }
            }
        }

        public enum Direction
        {
            NORTH,
            NORTHEAST,
            EAST,
            SOUTHEAST,
            SOUTH,
            SOUTHWEST,
            WEST,
            NORTHWEST
        }

        /// <summary>
        /// Looked up by ClipName. Awake plays the first entry, so the list must not be empty by
        /// then, otherwise First throws.
        /// </summary>
        public System.Collections.Generic.List<SpriteSheet> Animations = new List<SpriteSheet>();

        private Direction facing;
        private Layer mainLayer;
        private Layer onceLayer;
        private System.Action<ButterflyBody> changeListeners;
        /// <summary>
        /// Used both as each layer's frame duration in seconds and as the per-sprite factor in
        /// GetAnimationLength.
        /// </summary>
        private float unitScale = 0.055555556f;
        /// <summary>
        /// Filled lazily by GetBounds and never cleared afterwards.
        /// </summary>
        private System.Nullable<Common2.ClientConfig> cachedSize;
        /// <summary>
        /// Holds the last position passed to MoveTo; GetSize and the ButterflyBody position getters
        /// return it.
        /// </summary>
        private Common2.ClientConfig size;
        private float elevation;
        private IAnimationSink owner;
        protected bool visible = true;

        void Awake()
        {
            mainLayer = new Layer(gameObject, unitScale);
            onceLayer = new Layer(gameObject, unitScale);
            PlayAnimation(this.Animations.First().ClipName);
        }

        void Update()
        {
            // The overlay layer takes precedence while it can play. Once a one-shot ends and
            // stops, updates fall back to the main layer.
            if (null != onceLayer && onceLayer.CanPlay(facing))
            {
                onceLayer.Update(UnityEngine.Time.deltaTime, facing);
            }
            else if (null != mainLayer)
            {
                mainLayer.Update(UnityEngine.Time.deltaTime, facing);
            }
        }

        public void AddAnimation(SpriteSheet value)
        {
            Animations.Add(value);
        }

        public bool RemoveAnimation(SpriteSheet value)
        {
            return Animations.Remove(value);
        }

        public void PlayAnimation(string value)
        {
            // Matching uses string.Compare, which is case-sensitive and culture-sensitive. When
            // several clips share a name the first wins, and an unknown name changes nothing.
            SpriteSheet animation = Animations.FirstOrDefault(x => 0 == string.Compare(x.ClipName, value));

            if (null != animation)
            {
                // ONCE clips go to the overlay layer and leave the main layer's animation in place
                // underneath; every other wrap mode replaces the main layer's animation. A missing
                // layer is recreated first.
                if (LifeViewMonoBehaviour.AnimationWrapMode.ONCE == animation.WrapMode)
                {
                    if (null == onceLayer)
                    {
                        onceLayer = new Layer(gameObject, unitScale);
                    }

                    onceLayer.StartAnimation(animation, facing);
                }
                else
                {
                    if (null == mainLayer)
                    {
                        mainLayer = new Layer(gameObject, unitScale);
                    }

                    mainLayer.StartAnimation(animation, facing);
                }
            }
        }

        public float GetAnimationLength(string value)
        {
            SpriteSheet animation = Animations.FirstOrDefault(x => 0 == string.Compare(x.ClipName, value));

            if (null != animation)
            {
                // The length is the sprite count for the current facing times the per-frame
                // duration: 18 sprites give 18 × 0.055555556, about one second. Unknown names give
                // 0.
                return animation.Entries[(int)facing].Atlas.spriteList.Count * unitScale;
            }

            return 0f;
        }

        public bool IsPlayingAnimation(string animationName)
        {
            // The overlay is checked first. A layer counts only while CanPlay holds, so a stopped
            // one-shot no longer reports its clip. Both layers must exist, which Awake ensures.
            if (onceLayer.CanPlay(facing) && string.Equals(onceLayer.GetCurrentAnimation().ClipName, animationName))
            {
                return true;
            }

            if (mainLayer.CanPlay(facing) && string.Equals(mainLayer.GetCurrentAnimation().ClipName, animationName))
            {
                return true;
            }

            return false;
        }

        public void AddChangeListener(System.Action<ButterflyBody> value)
        {
            changeListeners += value;
        }

        public void RemoveChangeListener(System.Action<ButterflyBody> value)
        {
            changeListeners -= value;
        }

        public Common2.ClientConfig GetSize()
        {
            return size;
        }

        private void SetSize(Common2.ClientConfig value)
        {
            size = value;
        }

        public float GetElevation()
        {
            return elevation;
        }

        private void SetElevation(float value)
        {
            elevation = value;
        }

        public IAnimationSink GetOwner()
        {
            return owner;
        }

        private void SetOwner(IAnimationSink value)
        {
            owner = value;
        }

        public Common2.ClientConfig GetBounds()
        {
            if (!cachedSize.HasValue)
            {
                // Bounds come from the first Renderer found under this object, with each size
                // component doubled, and are cached on the first call, so later renderer changes
                // are not seen. With no renderer, Zero is cached.
                UnityEngine.Renderer fellow = UnityGameObjectHelper.FindComponentsRecursively<UnityEngine.Renderer>(GetTransform().gameObject, true).FirstOrDefault();

                if (null != fellow)
                {
                    cachedSize = new Common2.ClientConfig(fellow.bounds.size.x * 2f, fellow.bounds.size.y * 2f, fellow.bounds.size.z * 2f);
                }
                else
                {
                    cachedSize = Common2.ClientConfig.Zero;
                }
            }

            return cachedSize.Value;
        }

        public Common2.ClientConfig GetDefaultSize()
        {
            return Common2.ClientConfig.Zero;
        }

        public UnityEngine.Transform GetTransform()
        {
            return this.transform;
        }

        /// <summary>
        /// The position is stored first, so listeners already see the new value.
        /// </summary>
        public void MoveTo(Common2.ClientConfig position)
        {
            SetSize(position);

            ViewportTransform isometric = UnityConfig.IsometricTransform;
            // x and y are converted from isometric to Unity coordinates, while z comes from
            // ComputeDepth.
            UnityEngine.Vector3 unityPosition = UnityConversionHelper.CommonToUnity(isometric.InverseTransform(position));

            UnityEngine.Vector3 currentPosition = transform.position;
            currentPosition.x = unityPosition.x;
            currentPosition.y = unityPosition.y;
            currentPosition.z = ComputeDepth();
            transform.position = currentPosition;

            if (null != changeListeners)
            {
                changeListeners(this);
            }
        }

        public void SetFacing(float angle)
        {
            // The radian angle becomes whole degrees, rounded half up and wrapped into 0..359 even
            // for negative input. For -π/2, -90 + 0.5 floors to -90, -90 % 360 is -90, adding 360
            // gives 270, and that falls in the over-247 band, SOUTH.
            int facingAngle = ((int)Math.Floor(UnityEngine.Mathf.Rad2Deg * angle + 0.5f) % 360 + 360) % 360;

            // Each band is 45 degrees wide and centred on its direction; angles above 337 wrap
            // back to EAST, as do angles of 22 and below.
            if (facingAngle > 337)
            {
                facing = Direction.EAST;
            }
            else if (facingAngle > 292)
            {
                facing = Direction.SOUTHEAST;
            }
            else if (facingAngle > 247)
            {
                facing = Direction.SOUTH;
            }
            else if (facingAngle > 202)
            {
                facing = Direction.SOUTHWEST;
            }
            else if (facingAngle > 157)
            {
                facing = Direction.WEST;
            }
            else if (facingAngle > 112)
            {
                facing = Direction.NORTHWEST;
            }
            else if (facingAngle > 67)
            {
                facing = Direction.NORTH;
            }
            else if (facingAngle > 22)
            {
                facing = Direction.NORTHEAST;
            }
            else
            {
                facing = Direction.EAST;
            }

            // Listeners are told even when the facing did not change.
            if (null != changeListeners)
            {
                changeListeners(this);
            }
        }

        /// <summary>
        /// Any current owner is unbound before the new one is attached, so this method keeps at
        /// most one owner bound; passing null only detaches. Depth is resynced right after binding
        /// because Measure is asked of the new owner.
        /// </summary>
        public void AttachToOwner(IAnimationSink value)
        {
            if (null != GetOwner())
            {
                GetOwner().Unbind(this);
                SetOwner(null);
            }

            if (null != value)
            {
                SetOwner(value);
                GetOwner().Bind(this);
                SyncDepth();
            }
        }

        /// <summary>
        /// Hides, unbinds and destroys the GameObject. The owner reference itself is not cleared,
        /// and Unity carries out Destroy at the end of the frame.
        /// </summary>
        public void Remove3()
        {
            visible = false;

            if (null != GetOwner())
            {
                GetOwner().Unbind(this);
            }

            UnityEngine.Object.Destroy(gameObject);
        }

        public bool IsVisible()
        {
            return visible;
        }

        #region ButterflyBody

        /// <summary>
        /// Each explicit ButterflyBody member forwards to a public method; several pairs, such as
        /// A(position) and ApplyPosition, reach the same method.
        /// </summary>
        Common2.ClientConfig ButterflyBody.A() { return GetSize(); }
        void ButterflyBody.A(Common2.ClientConfig position) { MoveTo(position); }
        void ButterflyBody.A(float heading) { SetFacing(heading); }
        void ButterflyBody.A(IAnimationSink sink) { AttachToOwner(sink); }
        void ButterflyBody.A(System.Action<ButterflyBody> listener) { AddChangeListener(listener); }
        void ButterflyBody.a(System.Action<ButterflyBody> listener) { RemoveChangeListener(listener); }
        Common2.ClientConfig ButterflyBody.B() { return GetBounds(); }
        Common2.ClientConfig ButterflyBody.b() { return GetDefaultSize(); }
        UnityEngine.Transform ButterflyBody.C() { return GetTransform(); }
        IAnimationSink ButterflyBody.c() { return GetOwner(); }
        bool ButterflyBody.D() { return IsVisible(); }
        void ButterflyBody.d() { Remove3(); }
        Common2.ClientConfig ButterflyBody.GetPosition() { return GetSize(); }
        void ButterflyBody.ApplyPosition(Common2.ClientConfig pos) { MoveTo(pos); }
        void ButterflyBody.ApplyHeading(float angle) { SetFacing(angle); }
        void ButterflyBody.AttachToContainer(IAnimationSink follower) { AttachToOwner(follower); }
        void ButterflyBody.Remove4() { Remove3(); }

        /// <summary>
        /// The heading of the current facing, in radians: EAST is 0 and each step
        /// counter-clockwise adds 45 degrees, as SetFacing maps them.
        /// </summary>
        float ButterflyBody.GetHeading()
        {
            return UnityEngine.Mathf.Deg2Rad * ((450 - 45 * (int)facing) % 360);
        }

        #endregion

        /// <summary>
        /// Gives the z value used by MoveTo: the owner's measure when an owner is attached, and 0
        /// otherwise.
        /// </summary>
        private float ComputeDepth()
        {
            if (null != GetOwner())
            {
                return GetOwner().Measure(this);
            }

            return 0f;
        }

        /// <summary>
        /// Needs a non-null owner; AttachToOwner calls it only right after setting one.
        /// </summary>
        private void SyncDepth()
        {
            UnityEngine.Vector3 currentPosition = transform.position;
            currentPosition.z = GetOwner().Measure(this);
            transform.position = currentPosition;
        }
    }

    public abstract class AudioToolkitSettingBase : UnityEngine.MonoBehaviour
    {
        public string MusicCategoryID;
        public string EffectsCategoryID;
    }

    /// <summary>
    /// Base for controllers that turn a behaviour type name and a data set into an ITransformSource
    /// for a camera-follow target. Awake is virtual so that subclasses can extend it.
    /// </summary>
    public abstract class CharacterController : UnityEngine.MonoBehaviour
    {
        public abstract ITransformSource CreateBehaviour(CameraFollowState target, string type, ViewCustomDataSet data);

        protected virtual void Awake()
        {
        }
    }

    public abstract class CharacterControllerDefaultBase : CharacterController
    {
        public float MoveSpeed = 0.56f;
        public string[] WalkAnimations;

        /// <summary>
        /// Wired to UpdateFacing in Awake and handed to the default behaviour through the data set.
        /// </summary>
        private System.Action<Common2.ClientConfig> directionChanged;
        private SmoothMoves.BoneAnimation boneAnimation;

        private string walkAnimation;

        public string GetWalkAnimation()
        {
            return walkAnimation;
        }

        public void SetWalkAnimation(string value)
        {
            walkAnimation = value;
        }

        private string idleAnimation;

        public string GetIdleAnimation()
        {
            return idleAnimation;
        }

        public void SetIdleAnimation(string value)
        {
            idleAnimation = value;
        }

        protected override void Awake()
        {
            // The subscription happens here, so CreateBehaviour must run after Awake; before that,
            // the delegate stored in the data set is null.
            directionChanged += this.UpdateFacing;
            boneAnimation = UnityComponentHelper.FindComponent<SmoothMoves.BoneAnimation>(this, true);

            base.Awake();
        }

        public override ITransformSource CreateBehaviour(CameraFollowState target, string type, ViewCustomDataSet data)
        {
            // A null or unmatched type falls through to ButterflyBehaviour. The three named types
            // get animation behaviours and no heading callback.
            if (null != type)
            {
                if (type == Text2.Messages2.uL())
                {
                    return new IdleAnimationController(target, data);
                }

                if (type == Text2.Messages2.uO())
                {
                    return new OneShotAnimationBehaviour(target, data);
                }

                if (type == Text2.Messages2.ul())
                {
                    return new LoopAnimationBehaviour(target, data);
                }
            }

            // The callback is written into data under HeadingCallbackKey, replacing any value
            // already there, before the behaviour is built from that data.
            data[Text2.Messages2.HeadingCallbackKey()] = directionChanged;
            return new ButterflyBehaviour(target, data);
        }

        private void UpdateFacing(Common2.ClientConfig velocity)
        {
            // A() is tested before B(), and any nonzero A() gives scale (-1, 1, 1). Otherwise a
            // negative B() plays the walk animation, and anything else plays idle, both at scale
            // (1, 1, 1).
            if (velocity.A() < 0f)
            {
                this.PlayAnimation(this.GetIdleAnimation());
                transform.localScale = new UnityEngine.Vector3(-1, 1, 1);
            }
            else if (velocity.A() > 0f)
            {
                this.PlayAnimation(this.GetWalkAnimation());
                transform.localScale = new UnityEngine.Vector3(-1, 1, 1);
            }
            else if (velocity.B() < 0f)
            {
                this.PlayAnimation(this.GetWalkAnimation());
                transform.localScale = new UnityEngine.Vector3(1, 1, 1);
            }
            else
            {
                this.PlayAnimation(this.GetIdleAnimation());
                transform.localScale = new UnityEngine.Vector3(1, 1, 1);
            }
        }

        private void PlayAnimation(string name)
        {
            // Nothing happens if the named clip is already playing, so repeated calls do not
            // restart it. Otherwise the normalized time of the state named by the component's clip
            // is read before Play and written back after it.
            if (false == boneAnimation.IsPlaying(name))
            {
                float animationControlSlider = boneAnimation[boneAnimation.clip.name].normalizedTime;
                boneAnimation.Play(name);
                boneAnimation[boneAnimation.clip.name].normalizedTime = animationControlSlider;
            }
        }
    }

    /// <summary>
    /// Pick target that tests the ray against the renderer's axis-aligned bounds; it is registered
    /// with RayPicker only while enabled.
    /// </summary>
    public abstract class MeshBoundsColliderBase : UnityEngine.MonoBehaviour, IRayPicker
    {
        public bool Raycast(UnityEngine.Ray ray, out PickResult result, int mask = int.MaxValue)
        {
            // The test continues only when BitFlags.A returns true for mask and the layer's bit, 1
            // << layer, and the object has a renderer.
            if (null != this.gameObject.renderer && BitFlags.A(mask, 1 << this.gameObject.layer))
            {
                UnityEngine.Bounds bounds = this.gameObject.renderer.bounds;

                float position;
                if (bounds.IntersectRay(ray, out position))
                {
                    result = new PickResult
                    {
                        Picker = this,
                        Target = this.transform,
                        Distance = position
                    };

                    return true;
                }
            }

            // On a miss, result is its default, so callers must check the return value.
            result = default(PickResult);
            return false;
        }

        private void OnEnable()
        {
            RayPicker.AddTarget(this);
        }

        private void OnDisable()
        {
            RayPicker.RemoveTarget(this);
        }
    }

    /// <summary>
    /// Refines a bounds hit with per-row opaque spans. Each entry of Pixels is one row, with x the
    /// start and y the end of its opaque range in horizontal UV.
    /// </summary>
    public abstract class PixelDataColliderBase : UnityEngine.MonoBehaviour, IRayPicker
    {
        public UnityEngine.Vector2[] Pixels;
        public UnityEngine.Vector2 UVMin;
        public UnityEngine.Vector2 UVMax;

        public bool Raycast(UnityEngine.Ray ray, out PickResult result, int mask = int.MaxValue)
        {
            if (null != this.gameObject.renderer && BitFlags.A(mask, 1 << this.gameObject.layer))
            {
                UnityEngine.Bounds bounds = this.gameObject.renderer.bounds;

                float position;
                if (bounds.IntersectRay(ray, out position))
                {
                    // The hit becomes an offset from the bounds centre divided by the bounds size.
                    // Adding 0.5 and subtracting from one gives a 0..1 coordinate, and Lerp maps
                    // it into the UVMin..UVMax rectangle; a hit at the centre gives 0.5, the
                    // middle of that rectangle.
                    UnityEngine.Vector2 offset = (UnityEngine.Vector2)(transform.InverseTransformPoint(bounds.center) - transform.InverseTransformPoint(ray.GetPoint(position)));
                    offset.x = offset.x / bounds.size.x;
                    offset.y = offset.y / bounds.size.y;

                    UnityEngine.Vector2 regionUVs = UnityEngine.Vector2.one - (offset + UnityEngine.Vector2.one * 0.5f);
                    regionUVs.x = UnityEngine.Mathf.Lerp(UVMin.x, UVMax.x, regionUVs.x);
                    regionUVs.y = UnityEngine.Mathf.Lerp(UVMin.y, UVMax.y, regionUVs.y);

                    // A hit inside the bounds still misses when it lands outside the row's opaque
                    // span.
                    if (this.IsPixelOpaque(regionUVs))
                    {
                        result = new PickResult
                        {
                            Picker = this,
                            Target = this.transform,
                            Distance = position
                        };

                        return true;
                    }
                }
            }

            result = default(PickResult);
            return false;
        }

        private bool IsPixelOpaque(UnityEngine.Vector2 regionUVs)
        {
            if (regionUVs.y < UVMin.y || regionUVs.y > UVMax.y)
            {
                return false;
            }

            if (regionUVs.x < UVMin.x || regionUVs.x > UVMax.x)
            {
                return false;
            }

            // Rows split the UV height evenly. With UVMin.y 0, UVMax.y 1 and ten rows, v = 0.35
            // gives row 3. The index is clamped so that v at UVMax.y lands on the last row, and
            // Pixels needs at least one row.
            float heightUVs = UVMax.y - UVMin.y;
            float heightPixelRow = heightUVs / this.Pixels.Length;
            int pixelRow = UnityEngine.Mathf.Clamp((int)((regionUVs.y - UVMin.y) / heightPixelRow), 0, UnityEngine.Mathf.Max(0, this.Pixels.Length - 1));

            // Both ends of the span are exclusive, so a hit exactly on an edge is a miss.
            return regionUVs.x > this.Pixels[pixelRow].x && regionUVs.x < this.Pixels[pixelRow].y;
        }

        private void OnEnable()
        {
            RayPicker.AddTarget(this);
        }

        private void OnDisable()
        {
            RayPicker.RemoveTarget(this);
        }
    }

    /// <summary>
    /// Uses the Collider's own raycast with no distance limit, so hits follow the collider's shape
    /// rather than the renderer's bounds.
    /// </summary>
    public abstract class UnityColliderBase : UnityEngine.MonoBehaviour, IRayPicker
    {
        public bool Raycast(UnityEngine.Ray ray, out PickResult result, int mask = int.MaxValue)
        {
            UnityEngine.RaycastHit position;
            if (null != this.gameObject.collider && BitFlags.A(mask, 1 << this.gameObject.layer) && this.gameObject.collider.Raycast(ray, out position, float.MaxValue))
            {
                result = new PickResult
                {
                    Picker = this,
                    Target = this.transform,
                    Distance = position.distance
                };

                return true;
            }

            result = default(PickResult);
            return false;
        }

        private void OnEnable()
        {
            RayPicker.AddTarget(this);
        }

        private void OnDisable()
        {
            RayPicker.RemoveTarget(this);
        }
    }

    /// <summary>
    /// An updateable view object.
    /// </summary>
    public abstract partial class RefreshableBase : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Set by Awake before it calls Init, which stops Init from calling Awake a second time.
        /// </summary>
        private bool initialized;

        private IDialogueCallbacks preloader;

        public IDialogueCallbacks GetPreloader()
        {
            return preloader;
        }

        private void SetPreloader(IDialogueCallbacks value)
        {
            preloader = value;
        }

        // Span of time to delay before refreshing the content of this visual object.
        // If zero, this visual object will not be refresh with an independent delay.
        public int RefreshIntervalInMilliSeconds = 0;

        protected float elapsed = 0f;

        /// <summary>
        /// Jitter in milliseconds from Random.Range(-50, 50), so from -50 to 49. It is added to the
        /// refresh interval, which offsets objects sharing one interval from each other.
        /// </summary>
        private int refreshOffset;

        protected abstract void HandlePreloadComplete(object sender, System.EventArgs e);

        /// <summary>
        /// When called before Unity's Awake, this runs the base setup first; once initialized, the
        /// base version does nothing more.
        /// </summary>
        protected virtual void Init()
        {
            if (false == initialized)
            {
                this.Awake();
            }
        }

        protected virtual void Awake()
        {
            refreshOffset = UnityEngine.Random.Range(-50, 50);
            // The preloader is the nearest DialogueBase found among the parents. When one exists,
            // HandlePreloadComplete is subscribed here and removed in OnDestroy, so subclasses
            // overriding either method must call the base.
            this.SetPreloader(UnityGameObjectHelper.FindParentComponent<DialogueBase>(this.gameObject, true));

            if (null != this.GetPreloader())
            {
                this.GetPreloader().OnPreloadComplete += this.HandlePreloadComplete;
            }

            initialized = true;
            // Subclasses do their own setup in Init, which runs once the base is set up.
            this.Init();
        }

        protected virtual void OnDestroy()
        {
            if (null != this.GetPreloader())
            {
                this.GetPreloader().OnPreloadComplete -= this.HandlePreloadComplete;
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public virtual void Refresh()
        {
        }

        protected void ResetRefreshTimer()
        {
            // A zero or negative interval leaves the timer as it was.
            if (0 < RefreshIntervalInMilliSeconds)
            {
                // The interval plus jitter is converted to seconds: 1000 ms with an offset of -20
                // gives 0.98.
                this.refreshInterval = (RefreshIntervalInMilliSeconds + refreshOffset) / 1000f;
            }
        }
    }
}
