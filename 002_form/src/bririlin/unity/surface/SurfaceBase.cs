/*
 * Collects raw pointer events, turns them into touch events for the rectangular touch components
 * that drawing code registers, and hands those events to a subclass through OnTouchEvent. Incoming
 * MotionEvents are copied into reusable MotionEventRecord objects. From DoBegin until DoEnd
 * finishes dispatching, the surface is locked: new events wait in a delay queue and are replayed
 * once DoEnd unlocks. DoBegin drops touch points whose components are gone and sorts the
 * components by priority. DoEvent, applied to one component, appends OVER, DOWN, CLICK, DRAG and
 * similar events to a task buffer; DoEnd then adds OUTSIDE, LEAVE and ON_DRAW events, stamps
 * positions and dispatches them in order. Components, touch points and touch events are pooled and
 * reused, and the positions of two pointers feed pinch events.
 */
#region

using System.Linq;
using System.Collections.Generic;
using java.lang;
using java.util;
using bririlin.unity.component;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;
using Canvas = bririlin.unity.ui.Canvas;

#endregion

namespace bririlin.unity.surface
{
    /// <summary>
    ///     Abstract class for drawing panels.
    /// </summary>
    ///
    public abstract class SurfaceBase
    {
        /// <summary>
        /// Records a touch that hit a registered component: its key, the two parts split from the
        /// key, its position in surface-local units, and a drag base that grid dragging moves
        /// forward in whole cells. Instances are pooled in touchListBuffer_ and reset by Init
        /// instead of being created for each touch.
        /// </summary>
        public class TouchPoint
        {
            /// <summary>
            /// Key of the component the point belongs to; DoBegin and DoEnd match points to
            /// components by comparing this with TouchComponent.GetKey().
            /// </summary>
            public long key;

            /// <summary>
            /// First part split from key; GetComponent(id, value) uses it with value to find the
            /// currently registered component again.
            /// </summary>
            public int id;

            public int value;

            /// <summary>
            /// Position in local units, already divided by the scale ratio; CLICK detection and
            /// plain DRAG offsets are measured from it.
            /// </summary>
            public float x;

            public float y;

            /// <summary>
            /// Start of the current grid step. It begins at x, and AddDragEvent advances it by
            /// whole grid cells, so GRID_DRAG reports only the cells crossed since the previous
            /// report.
            /// </summary>
            public float dragBaseX;

            public float dragBaseY;

            /// <summary>
            /// The component object at the time the point was created; DoEnd may send ON_DRAW to a
            /// newer registered component with the same id and value instead.
            /// </summary>
            public TouchComponent component;

            public TouchPoint()
            {
            }

            /**
		 * Create This.
		 */
            public void Init(long key, float x, float y,
                TouchComponent component)
            {
                // The two split parts are stored so a point alone is enough to find its component
                // again by id and value.
                var data = BitUtil.Split(key);
                this.key = key;
                this.x = x;
                this.y = y;
                id = data[0];
                value = data[1];
                // Both drag bases start at the touch position, so the first grid step is measured
                // from where the touch began.
                dragBaseX = x;
                dragBaseY = y;
                this.component = component;
            }
        }

        /// <summary>
        /// Reusable snapshot of one pointer event, including every pointer of a multi-touch event,
        /// so the event can be stored after the platform object is gone and replayed later. An
        /// action of -1 marks an empty record.
        /// </summary>
        public class MotionEventRecord
        {
            /// <summary>
            /// Static, so every record shares it. It only wraps the MotionEvent during a single
            /// Copy call, and Set replaces its event on each call.
            /// </summary>
            private static MultiTouch multiTouch_;
            /**
		 * Currently processed move events.
		 */
            public int action;

            /// <summary>
            /// Primary pointer position in screen pixels; when copied from a MotionEvent, Y already
            /// includes the touch offset for non-mouse input.
            /// </summary>
            public float x;
            public float y;
            public float deltaX;
            public float deltaY;

            /**
	 * Time elapsed since the last move.
	 */
            public float deltaTime;

            /**
	 * The number of pointers in the current event.
	 */
            public int pointerCount;

            /// <summary>
            /// Pointer data are flattened. pointerPos holds x and y per pointer (stride 2) and
            /// pointerDelta holds dx, dy and dt per pointer (stride 3). For pointer 1, y is at
            /// pointerPos[3] and dt is at pointerDelta[5].
            /// </summary>
            public int[] pointerIds;
            public float[] pointerPos;
            public float[] pointerDelta;

            public bool isMousePointer;

            public MotionEventRecord()
            {
                // New records start empty, so start_ and last_ read as empty until the first event
                // arrives.
                Clear();
            }

            public bool IsEmpty()
            {
                // -1 is the empty marker. Clear sets it, and any copied action replaces it.
                return action == -1;
            }

            public void Clear()
            {
                action = -1;
            }

            /**
		 * Copy event.
		 */
            public void Copy(SurfaceBase surface, MotionEvent evt)
            {
                // Only the primary pointer's position and deltas come from the calls without an
                // index; per-pointer data is read below.
                action = evt.GetAction();
                x = evt.GetX();
                // Finger Y is shifted by GetTouchOffset but mouse Y is not, so only touch input
                // gets the adjusted point for hit tests.
                y = evt.GetY() + (evt.IsMousePointer() ? 0 : surface.GetTouchOffset());
                deltaX = evt.GetDeltaX();
                deltaY = evt.GetDeltaY();
                deltaTime = evt.GetDeltaTime();

                // Created once on first use and then reused by every record.
                if (multiTouch_ == null)
                {
                    multiTouch_ = new MultiTouch();
                }
                multiTouch_.Set(evt);
                pointerCount = multiTouch_.GetPointerCount();
                // The three arrays are reallocated only when the pointer count changes, so
                // consecutive events with the same count reuse them.
                if (pointerIds == null || pointerIds.Length != pointerCount)
                {
                    pointerIds = new int[pointerCount];
                    pointerPos = new float[pointerCount * 2];
                    pointerDelta = new float[pointerCount * 3];
                }
                // Each position and delta read goes through MultiTouch, which yields 0 when the
                // platform read for that index throws.
                for (int i = 0; i < pointerCount; i++)
                {
                    pointerIds[i] = multiTouch_.GetPointerId(i);
                    pointerPos[i * 2] = multiTouch_.GetX(i);
                    pointerPos[i * 2 + 1] = multiTouch_.GetY(i);
                    pointerDelta[i * 3] = multiTouch_.GetDeltaX(i);
                    pointerDelta[i * 3 + 1] = multiTouch_.GetDeltaY(i);
                    pointerDelta[i * 3 + 2] = multiTouch_.GetDeltaTime(i);
                }

                isMousePointer = evt.IsMousePointer();
            }

            /**
		 * Copy event.
		 */
            public void Copy(SurfaceBase surface, MotionEventRecord evt)
            {
                // Copies a stored record field by field, so start_, last_, last2_ and the delay
                // queue each keep their own arrays instead of sharing the source's.
                action = evt.action;
                x = evt.x;
                y = evt.y;
                deltaX = evt.deltaX;
                deltaY = evt.deltaY;
                deltaTime = evt.deltaTime;

                isMousePointer = evt.isMousePointer;

                // pointerCount is copied even when a source array is null; in that case this
                // record keeps its old array for that field.
                pointerCount = evt.pointerCount;
                if (evt.pointerIds != null)
                {
                    if (pointerIds == null || pointerIds.Length != evt.pointerIds.Length)
                    {
                        pointerIds = new int[evt.pointerIds.Length];
                    }

                    // The copy length is the target length, which equals the source length after
                    // the resize just above.
                    JSystem.Arraycopy(evt.pointerIds, 0, pointerIds, 0, pointerIds.Length);
                }
                if (evt.pointerPos != null)
                {
                    if (pointerPos == null || pointerPos.Length != evt.pointerPos.Length)
                    {
                        pointerPos = new float[evt.pointerPos.Length];
                    }

                    JSystem.Arraycopy(evt.pointerPos, 0, pointerPos, 0, pointerPos.Length);
                }
                if (evt.pointerDelta != null)
                {
                    if (pointerDelta == null || pointerDelta.Length != evt.pointerDelta.Length)
                    {
                        pointerDelta = new float[evt.pointerDelta.Length];
                    }

                    JSystem.Arraycopy(evt.pointerDelta, 0, pointerDelta, 0, pointerDelta.Length);
                }
            }

            public int GetAction()
            {
                return action;
            }

            public float GetX()
            {
                return x;
            }

            public float GetY()
            {
                return y;
            }

            public float GetDeltaX()
            {
                return deltaX;
            }

            public float GetDeltaY()
            {
                return deltaY;
            }

            public float GetDeltaTime()
            {
                return deltaTime;
            }

            public bool IsMousePointer()
            {
                return isMousePointer;
            }

            public int GetPointerCount()
            {
                return pointerCount;
            }

            public int GetPointerId(int pointerIndex)
            {
                // The per-pointer getters use the strides set in Copy; an index at or past
                // pointerCount reads outside the filled data or throws.
                return pointerIds[pointerIndex];
            }

            public float GetX(int index)
            {
                return pointerPos[index * 2];
            }

            public float GetY(int index)
            {
                return pointerPos[index * 2 + 1];
            }

            public float GetDeltaX(int index)
            {
                return pointerDelta[index * 3];
            }

            public float GetDeltaY(int index)
            {
                return pointerDelta[index * 3 + 1];
            }

            public float GetDeltaTime(int index)
            {
                return pointerDelta[index * 3 + 2];
            }

            /// <summary>
            /// Thin adapter over the event being copied. Position and delta reads return 0 instead
            /// of throwing, while the count and id reads let exceptions pass.
            /// </summary>
            private class MultiTouch
            {
                /// <summary>
                /// Holds a reference to the current event only; nothing is copied.
                /// </summary>
                private MotionEvent event_;

                public MultiTouch()
                {
                }

                public void Set(MotionEvent evt)
                {
                    event_ = evt;
                }

                public int GetPointerCount()
                {
                    return event_.GetPointerCount();
                }

                public int GetPointerId(int index)
                {
                    return event_.GetPointerId(index);
                }

                public float GetX(int index)
                {
                    // Any exception from the indexed platform read becomes 0, so one bad pointer
                    // index cannot abort the whole Copy.
                    try
                    {
                        return event_.GetX(index);
                    }
                    catch (System.Exception)
                    {
                        return 0f;
                    }
                }

                public float GetY(int index)
                {
                    try
                    {
                        return event_.GetY(index);
                    }
                    catch (System.Exception)
                    {
                        return 0f;
                    }
                }

                public float GetDeltaX(int index)
                {
                    try
                    {
                        return event_.GetDeltaX(index);
                    }
                    catch (System.Exception)
                    {
                        return 0f;
                    }
                }

                public float GetDeltaY(int index)
                {
                    try
                    {
                        return event_.GetDeltaY(index);
                    }
                    catch (System.Exception)
                    {
                        return 0f;
                    }
                }

                public float GetDeltaTime(int index)
                {
                    try
                    {
                        return event_.GetDeltaTime(index);
                    }
                    catch (System.Exception)
                    {
                        return 0f;
                    }
                }
            }
        }

        /**
	 * Touch event type sent for touch points whose component is gone.
	 */
        private const int TOUCH_EVENT_REMOVED = 10;

        /// <summary>
        /// Pool of every TouchComponent created by the position-based AddTouchComponent. isLock
        /// marks entries still in use, which must not be handed out again.
        /// </summary>
        private Vector<TouchComponent> componentBuffer_ = new Vector<TouchComponent>();

        /// <summary>
        /// Components registered for the current cycle. DoBegin sorts them by priority;
        /// GetComponent, the ON_DRAW pass and the point-cleanup loops read them.
        /// </summary>
        private Vector<TouchComponent> components_ = new Vector<TouchComponent>();

        /// <summary>
        /// Points for components where a press began, meaning DOWN was sent. They decide CLICK
        /// versus drag on release and whether OUTSIDE is followed by LEAVE.
        /// </summary>
        protected Vector<TouchPoint> startTouchList_ = new Vector<TouchPoint>();

        /// <summary>
        /// Points for components that received a positive event in the latest processed cycle.
        /// DoEnd rebuilds this list and CheckTouch reads it.
        /// </summary>
        protected Vector<TouchPoint> lastTouchList_ = new Vector<TouchPoint>();

        /// <summary>
        /// Pool of TouchPoint objects; an entry is reusable only while neither list above holds it.
        /// </summary>
        protected Vector<TouchPoint> touchListBuffer_ = new Vector<TouchPoint>();

        /// <summary>
        /// Id of the component that last got DOWN, or -1. While it is set, components with
        /// FLAG_EXCLUSIVE and a different id ignore every action except DOWN.
        /// </summary>
        private int touchDownComponentId_ = -1;

        /// <summary>
        /// Set by DoEnd when no finger or left mouse button is down. The id is then cleared at the
        /// next DoEnd, one cycle later, so the events of the current cycle still see it.
        /// </summary>
        private bool delayEraseTouchDownComponentId_;


        /// <summary>
        /// True after DoEnd when the latest action was DOWN or MOVE; IsTouch returns it.
        /// </summary>
        private bool touch_;

        /// <summary>
        /// Events waiting for dispatch in DoEnd; the GetTouchEvent helpers also search it.
        /// </summary>
        private Vector<TouchEvent> touchEvents_ = new Vector<TouchEvent>();

        /// <summary>
        /// Events built by DoEvent during the cycle, in order. DoEnd inserts OUTSIDE and LEAVE into
        /// it and then moves everything to touchEvents_.
        /// </summary>
        private Vector<TouchEvent> taskBuffer_;

        /// <summary>
        /// Two pools of TouchEvent objects: index 1 serves MULTI_TOUCH and MULTI_TOUCH_DRAG, which
        /// need pinch arrays, and index 0 serves every other type.
        /// </summary>
        private Vector<TouchEvent>[] touchEventBuffer_ = new Vector<TouchEvent>[] {
            new Vector<TouchEvent>(),
            new Vector<TouchEvent>()
        };

        /// <summary>
        /// Number of events handed out from each pool in this cycle. DoBegin resets both counts to
        /// 0, so events from the previous cycle are reused and must not be kept past it.
        /// </summary>
        private int[] touchEventBufferNum_ = new int[2];

        /// <summary>
        /// start_ holds the first event received since DoEnd last cleared it and last_ the most
        /// recent one. last2_ keeps the last non-empty last_ across DoEnd, giving a position when
        /// no new event arrives.
        /// </summary>
        private MotionEventRecord start_ = new MotionEventRecord();
        private MotionEventRecord last_ = new MotionEventRecord();
        private MotionEventRecord last2_ = new MotionEventRecord();

        /// <summary>
        /// Events received while lock_ is set. The array grows by one slot at a time, its records
        /// are reused, and delayNum_ counts the slots in use.
        /// </summary>
        private MotionEventRecord[] delay_ = new MotionEventRecord[0];
        private int delayNum_;
        /// <summary>
        /// True from DoBegin until DoEnd has dispatched its events; while set, OnReceiveTouchEvent
        /// queues records instead of changing start_ and last_.
        /// </summary>
        private bool lock_ = false;

        /// <summary>
        /// Parallel stacks of graphics objects and the scales they had before BeginWindow changed
        /// them. EndWindow restores them in reverse order, and OnDraw clears both.
        /// </summary>
        protected List<float> windowsScaleBackup_ = new List<float>();
        protected List<Graphics> windowsScaleGraphics_ = new List<Graphics>();

        /// <summary>
        /// Read once from Unity's Input when the surface is created.
        /// </summary>
        private bool multiTouchEnable_ = Input.multiTouchEnabled;

        /// <summary>
        /// Latest position of pointer ids 0 and 1 as {x, y, id}. An id of -1 means the latest event
        /// did not fill that slot.
        /// </summary>
        private int[][] pinchPointer_ = new[] {
            new[] {
                0, 0, -1
            }, new[] {
                0, 0, -1
            }
        };

        /// <summary>
        /// Accumulated change in the distance between the two pointers since the last pinch event
        /// was sent; DoEvent resets it to 0 after sending.
        /// </summary>
        private int pinchDistance_;

        /// <summary>
        /// Positions of the two pointers at the event where both first became present.
        /// </summary>
        private int[][] pinchStartPoint_ = JTool.MakeArray<int[][]>(2, 2);

        /// <summary>
        /// True from the event where two pointers appear until the next DoEnd with a non-empty
        /// last_; DoEvent sends MULTI_TOUCH only while it is true.
        /// </summary>
        private bool pinchStart_ = false;

        /**
	 * X coordinate of the start of panel drawing.
	 */
        private int x_;

        /**
	 * Y coordinate of the start of panel drawing.
	 */
        private int y_;

        /**
	 * Panel drawing width.
	 */
        private int width_;

        /**
	 * Panel drawing height.
	 */
        private int height_;

        /**
	 * Scale for drawing on the panel.
	 */
        protected float scaleRatio_ = 100;

        /**
	 * Graphics instance for drawing on this panel.
	 */
        protected Graphics graphics_;

        // TouchOffset.
        private int touchOffset_ = -18;

        /// <summary>
        /// Last touch position in surface-local units; DoBegin sets it from last_ only when last_
        /// holds an event.
        /// </summary>
        public int lastTouchX;
        public int lastTouchY;

        /// <summary>
        /// Explicit permission flag. The registTouch getter also allows registration while the
        /// current Graphics is not a GUI one.
        /// </summary>
        private bool registTouch_;

        /// <summary>
        /// Number of remaining DoEnd calls that discard the pending event; ClearTouchEvent sets it
        /// to 2.
        /// </summary>
        private int invalidTouchFrames_;

        /**
	 * Constructor.
	 */
        protected SurfaceBase()
        {
        }

        /**
         * タッチの登録許可.
         */
        public bool registTouch
        {
            // Registration is allowed if the flag is set, or if a current Graphics exists and is
            // not GUI. With no current Graphics and the flag clear, registration is refused.
            get
            {
                if (registTouch_)
                {
                    return true;
                }
                if (Graphics.current_ != null && !Graphics.current_.IsGUI())
                {
                    return true;
                }
                return false;
            }
            set { registTouch_ = value; }
        }

        /**
		 * Add touch component.
		 * @return This.
		 */
        public TouchComponent AddTouchComponent(int id, int x, int y,
            int width, int height, int value, TouchOption option)
        {
            var g = Graphics.GetCurrent();

            // ロックされていたらスキップ
            if (!registTouch)
            {
                return null;
            }

            TouchComponent component = null;

            // Takes the first pooled component whose isLock is clear and resets it with Init;
            // locked entries are still in use.
            for (var i = 0; i < componentBuffer_.Size(); i++)
            {
                if (componentBuffer_.ElementAt(i).isLock)
                {
                    continue;
                }
                component = componentBuffer_.ElementAt(i);
                component.Init();
                break;
            }

            // The pool grows only when every pooled component is locked.
            if (component == null)
            {
                componentBuffer_.Add(component = new TouchComponent());
            }

            component.surface_ = this;
            component.id = id;
            component.x = x;
            component.y = y;
            component.width = width;
            component.height = height;
            component.value = value;
            component.option = option;
            // Remembers the UI component that is current at registration; SearchTouchId uses it to
            // limit id checks to the same UI component.
            component.component = UIComponent.Current;
            // Locking stops the pool from handing this component out again until BeginTouchRegist
            // unlocks it.
            component.isLock = true;

            // Goes through the same checks as an externally built component. If CanRegistComponent
            // refuses it, the component is not added but is still returned and stays locked.
            AddTouchComponent(component);

            return component;
        }

        public TouchComponent AddTouchComponent(TouchComponent component)
        {
            // ロックされていたらスキップ
            if (!registTouch)
            {
                return null;
            }
            // Subclasses can refuse registration by overriding CanRegistComponent; the component
            // is returned either way.
            if (CanRegistComponent())
            {
                // No duplicate check is made here; ExistTouchComponent can test by key first.
                components_.Add(component);
            }
            return component;
        }

        public bool ExistTouchComponent(TouchComponent component)
        {
            foreach (var c in components_)
            {
                // Keys are compared, not references, so a different object with the same key
                // counts as present.
                if (c.GetKey() == component.GetKey())
                {
                    return true;
                }
            }
            return false;
        }

        public void ClearTouchComponent()
        {
            components_.RemoveAllElements();
        }

        internal TouchPoint CreateTouchPoint(long key, float x, float y,
            TouchComponent component)
        {
            TouchPoint point = null;

            // A pooled point is free only if neither startTouchList_ nor lastTouchList_ holds it;
            // otherwise it still describes a live touch.
            for (var i = 0; i < touchListBuffer_.Size(); i++)
            {
                var p = touchListBuffer_.ElementAt(i);

                if (startTouchList_.Contains(p) || lastTouchList_.Contains(p))
                {
                    continue;
                }

                point = p;
                break;
            }

            if (point == null)
            {
                touchListBuffer_.Add(point = new TouchPoint());
            }

            point.Init(key, x, y, component);

            return point;
        }

        internal virtual void DoBegin()
        {
            // From here until DoEnd has dispatched, incoming events go to the delay queue.
            lock_ = true;

            // scaleRatio_ is a percentage, so 150 gives 1.5, and a screen offset of 300 pixels
            // maps to 200 local units.
            double scale = (scaleRatio_ / 100f);

            // Events from the previous cycle are dropped before the pools are rewound, because
            // their objects are about to be reused.
            touchEvents_.RemoveAllElements();

            for (var i = 0; i < touchEventBufferNum_.Length; i++)
            {
                touchEventBufferNum_[i] = 0;
            }

            // Runs over startTouchList_ and then lastTouchList_, each from the end, so
            // RemoveElementAt does not skip entries.
            for (var i = 0; i < 2; i++)
            {
                var list = i == 0 ? startTouchList_ : lastTouchList_;

                for (var j = list.Size() - 1; j >= 0; j--)
                {
                    var remove = true;

                    for (var k = 0; k < components_.Size(); k++)
                    {
                        // Entry j survives only when its own key matches a registered component's
                        // key.
                        if (list.ElementAt(j).key == components_.ElementAt(k).GetKey())
                        {
                            remove = false;
                            break;
                        }
                    }

                    if (!remove)
                    {
                        continue;
                    }

                    // A REMOVED event is queued for the point's old component; DoEnd dispatches it
                    // without overwriting its position.
                    touchEvents_.Add(CreateTouchEvent(TOUCH_EVENT_REMOVED,
                        list.ElementAt(j).component));

                    list.RemoveElementAt(j);
                }
            }

            // sort priority.
            for (var i = 0; i < components_.Size() - 1; i++)
            {
                // Bubble sort into ascending GetPriority order. Each pass moves the smallest
                // remaining priority to index i, and equal priorities keep their registration
                // order because only a strict greater-than swaps. For example, priorities 3, 1, 2
                // become 1, 2, 3.
                for (var j = components_.Size() - 1; j > i; j--)
                {
                    var c0 = components_.ElementAt(j - 1);
                    var c1 = components_.ElementAt(j);

                    if (c0.GetPriority() > c1.GetPriority())
                    {
                        components_.SetElementAt(c0, j);
                        components_.SetElementAt(c1, j - 1);
                    }
                }
            }

            // Updated only when an event arrived since the last DoEnd; otherwise the previous
            // values stay.
            if (!last_.IsEmpty())
            {
                lastTouchX = (int)((last_.x - x_) / scale);
                lastTouchY = (int)((last_.y - y_) / scale);
            }

            if (taskBuffer_ == null)
            {
                taskBuffer_ = new Vector<TouchEvent>();
            }

            // Emptied here so that the DoEvent calls of this cycle start from nothing.
            taskBuffer_.RemoveAllElements();
        }

        internal void ClearTouchEvent()
        {
            // The next two DoEnd calls discard last_ and every queued event.
            invalidTouchFrames_ = 2;
        }

        /**
		 * Translate MotionEvent as TouchEvent.
		 */
        public virtual void DoEnd()
        {
            // Clearing last_ skips the whole translation block below, and clearing touchEvents_
            // also drops the REMOVED events DoBegin queued.
            if (invalidTouchFrames_ > 0)
            {
                last_.Clear();
                touchEvents_.Clear();
                invalidTouchFrames_--;
            }

            // size marks where this pass starts adding events; the ON_DRAW pass looks for positive
            // events only from this index on.
            double scale = (scaleRatio_ / 100f);
            var size = touchEvents_.Size();

            // Runs only when an event arrived; it reconciles the touch lists with what DoEvent
            // produced this cycle.
            if (!last_.IsEmpty())
            {
                var tx = (int)((last_.x - x_) / scale);
                var ty = (int)((last_.y - y_) / scale);

                // タッチエンドが検出できなかったポイントに対して OUTSIDE/LEAVE を通知する
                for (var i = lastTouchList_.Size() - 1; i >= 0; i--)
                {
                    // For each point touched last cycle, the last event in taskBuffer_ for its key
                    // decides. A positive event means it is still touched; a negative one sets the
                    // insert position just after it; no event means insert at the end.
                    var point = lastTouchList_.ElementAt(i);

                    var index = taskBuffer_.Size();

                    for (var j = 0; j < taskBuffer_.Size(); j++)
                    {
                        var e = taskBuffer_.ElementAt(j);

                        if (e.component.GetKey() != point.key)
                        {
                            continue;
                        }

                        if (e.IsPositive())
                        {
                            // すでに通知済み
                            index = -1;
                        }
                        else
                        {
                            index = j + 1;
                        }
                    }

                    // Looks up the registered component by the point's id and value; if none
                    // matches, the point gets no OUTSIDE.
                    if (index != -1)
                    {
                        var c = GetComponent(point.id, point.value);

                        if (c == null)
                        {
                            continue;
                        }

                        // OUTSIDE goes in at index, followed by LEAVE only when the press began on
                        // this component, so a pressed component gets OUTSIDE then LEAVE.
                        taskBuffer_.InsertElementAt(CreateTouchEvent(TouchEvent.OUTSIDE,
                            c), index);

                        if (CheckTouchKey(startTouchList_, c.GetKey()))
                        {
                            taskBuffer_.InsertElementAt(CreateTouchEvent(TouchEvent.LEAVE,
                                c), index + 1);
                        }
                    }
                }

                // lastTouchList_ is rebuilt from scratch. A component gets a new point only if
                // taskBuffer_ holds any positive event whose component is that same object.
                lastTouchList_.RemoveAllElements();

                for (var i = 0; i < components_.Size(); i++)
                {
                    var c = components_.ElementAt(i);
                    var entried = false;

                    for (var j = taskBuffer_.Size() - 1; j >= 0; j--)
                    {
                        var e = taskBuffer_.ElementAt(j);

                        if (e.component == c && e.IsPositive())
                        {
                            entried = true;
                            break;
                        }
                    }

                    if (entried)
                    {
                        // The new point sits at the current touch position in local units.
                        lastTouchList_.Add(CreateTouchPoint(c.GetKey(),
                            tx, ty, c));
                    }
                }

                // Drops start points whose key is missing from the rebuilt lastTouchList_, so a
                // press survives only while its component keeps receiving positive events.
                for (var i = startTouchList_.Size() - 1; i >= 0; i--)
                {
                    var p0 = startTouchList_.ElementAt(i);

                    var exist = true;

                    for (var j = 0; j < lastTouchList_.Size(); j++)
                    {
                        var p1 = lastTouchList_.ElementAt(j);

                        if (p0.key == p1.key)
                        {
                            exist = false;
                            break;
                        }
                    }

                    if (exist)
                    {
                        startTouchList_.RemoveElementAt(i);
                    }
                }

                // The pinch start lasts one cycle, and DoEvent has already used it for this one.
                pinchStart_ = false;
                // Events from DoEvent are appended after the REMOVED events DoBegin queued.
                for (var i = 0; i < taskBuffer_.Size(); i++)
                {
                    touchEvents_.Add(taskBuffer_.ElementAt(i));
                }

                // Any other action, such as UP or CANCEL, ends the touch and empties both lists.
                touch_ =
                    last_.action == MotionEvent.ACTION_DOWN ||
                        last_.action == MotionEvent.ACTION_MOVE;

                if (!touch_)
                {
                    lastTouchList_.RemoveAllElements();
                    startTouchList_.RemoveAllElements();
                }
            }

            // Each still-touched point gets an ON_DRAW event. It is inserted just after the first
            // positive event added in this pass, or at the end if there is none.
            for (var i = 0; i < lastTouchList_.Size(); i++)
            {
                var point = lastTouchList_.ElementAt(i);

                var index = -1;

                for (var j = size; j < touchEvents_.Size(); j++)
                {
                    var e = touchEvents_.ElementAt(j);

                    if (!e.IsPositive())
                    {
                        continue;
                    }

                    index = j + 1;
                    break;
                }

                if (index == -1)
                {
                    index = touchEvents_.Size();
                }

                // The component registered this cycle with the same id and value is preferred over
                // the one stored in the point, so ON_DRAW carries the current bounds and option.
                var component = point.component;

                foreach (var component_ in components_)
                {
                    if (component_.id == point.component.id && component_.value == point.component.value)
                    {
                        component = component_;
                        break;
                    }
                }

                touchEvents_.InsertElementAt(CreateTouchEvent(TouchEvent.ON_DRAW, component)
                    , index);
            }

            // Falls back to last2_ when no event arrived, so ON_DRAW and the other events still
            // get the last known position.
            var l =
                !last_.IsEmpty() ? last_ : last2_;

            if (!l.IsEmpty())
            {
                var lx = (int)((l.x - x_) / scale);
                var ly = (int)((l.y - y_) / scale);

                var speedx = 0f;
                var speedy = 0f;
                // Speed is the raw delta divided by deltaTime, not scaled by scaleRatio_. With
                // deltaTime 0, both speeds stay 0 rather than dividing by zero. For example,
                // deltaX 12 over deltaTime 0.04 gives speedX 300.
                if (l.deltaTime > 0)
                {
                    speedx = l.deltaX / l.deltaTime;
                    speedy = l.deltaY / l.deltaTime;
                }

                for (var i = 0; i < touchEvents_.Size(); i++)
                {
                    var evt = touchEvents_.ElementAt(i);

                    // REMOVED events keep the position they were created with.
                    if (evt.type == TOUCH_EVENT_REMOVED)
                    {
                        continue;
                    }

                    evt.x = lx;
                    evt.y = ly;
                    evt.speedX = speedx;
                    evt.speedY = speedy;
                }
            }

            // Events are dispatched in order, and each is removed before OnTouchEvent runs, so a
            // handler that reads touchEvents_ sees only the events not yet dispatched.
            while (touchEvents_.Size() > 0)
            {
                var evt = touchEvents_.FirstElement();

                touchEvents_.RemoveElementAt(0);

                OnTouchEvent(evt);
            }

            // last2_ keeps the latest event across cycles before last_ is cleared.
            if (!last_.IsEmpty())
            {
                last2_.Copy(this, last_);
            }

            start_.Clear();
            last_.Clear();

            // Unlocking before the replay lets OnReceiveTouchEvent accept the delayed records, and
            // the first of them becomes the new start_.
            lock_ = false;

            // Records queued during this cycle are replayed here and feed the next cycle.
            for (var i = 0; i < delayNum_; i++)
            {
                OnReceiveTouchEvent(delay_[i]);
            }
            delayNum_ = 0;

            // Clears a down id that the previous DoEnd flagged, giving handlers one extra cycle to
            // see it.
            if (delayEraseTouchDownComponentId_)
            {
                touchDownComponentId_ = -1;
                delayEraseTouchDownComponentId_ = false;
            }

            // Input.touchがなければdownComponentをリセットしておく
            if (touchDownComponentId_ != -1 && Input.touchCount == 0 && !Input.GetMouseButton(0))
            {
                delayEraseTouchDownComponentId_ = true;
            }
        }

        internal virtual bool DoEvent(TouchComponent c)
        {
            // Returns true when the current touch hits c and c lacks FLAG_CONSUME. It returns
            // false when there is no event, the point misses, the exclusive check blocks c, or
            // FLAG_CONSUME is set.
            if (last_.IsEmpty())
            {
                return false;
            }

            double scale = (scaleRatio_ / 100f);

            // The current and start positions are converted the same way, so both compare directly
            // with the component rectangle.
            var tx = (int)((last_.x - x_) / scale);
            var ty = (int)((last_.y - y_) / scale);

            var startX = (int)((start_.x - x_) / scale);
            var startY = (int)((start_.y - y_) / scale);

            var action = last_.action;

            var option = c.option;

            // Only a hit by the current position counts. A touch that slid off c produces nothing
            // here, and DoEnd later adds OUTSIDE and LEAVE for it.
            var hitNow = CheckHitPointRect(tx, ty,
                c.x, c.y, c.width, c.height);

            if (!hitNow)
            {
                return false;
            }

            // Whether the press began inside c; this decides whether an UP or MOVE without prior
            // state still counts as a press on c.
            var hitStart =
                CheckHitPointRect(startX, startY, c.x, c.y, c.width, c.height);

            // startState means c was touched last cycle. The two indexes locate c's entries in
            // each list and are -1 when absent.
            var startState = CheckTouchKey(lastTouchList_, c.GetKey());
            var startStateIndex =
                SearchTouchKey(startTouchList_, c.GetKey());
            var lastStateIndex = SearchTouchKey(lastTouchList_, c.GetKey());

            // Position where this call's events start, used to place pinch events after them.
            var lastIndex = taskBuffer_.Size();

            TouchEvent taskBufferLast = null;

            // An exclusive component ignores every action except DOWN while another component's id
            // holds the down slot.
            if (c.Check(TouchComponent.FLAG_EXCLUSIVE) &&
                    action != MotionEvent.ACTION_DOWN &&
                    touchDownComponentId_ != -1 &&
                    touchDownComponentId_ != c.id)
            {
                return false;
            }

            switch (action)
            {
                case MotionEvent.ACTION_DOWN:
                    // Already touched last cycle, so a repeated DOWN adds nothing.
                    if (startState)
                    {
                    }
                    else
                    {
                        // First contact sends OVER. DOWN and a new start point follow only if c
                        // has no start point yet.
                        taskBuffer_.Add(CreateTouchEvent(TouchEvent.OVER, c));

                        if (startStateIndex == -1)
                        {
                            touchDownComponentId_ = c.id;

                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.DOWN,
                                c));
                            startTouchList_.Add(CreateTouchPoint(c.GetKey(),
                                tx, ty, c));
                            startStateIndex = startTouchList_.Size() - 1;
                        }
                    }
                    break;

                case MotionEvent.ACTION_CANCEL:
                    break;

                case MotionEvent.ACTION_UP:
                    if (startState)
                    {
                        // UP after a tracked press. A movement shorter than SENSITIVE is a CLICK;
                        // otherwise drag events are added. The comparison uses squared values to
                        // avoid a square root: a move of (6, 8) has distance squared 100 and
                        // clicks only if SENSITIVE squared is above 100.
                        if (startStateIndex != -1)
                        {
                            var startPoint =
                                startTouchList_.ElementAt(startStateIndex);
                            float dragDistx = startPoint.x - tx;
                            float dragDisty = startPoint.y - ty;
                            var dragDistance =
                                dragDistx * dragDistx + dragDisty * dragDisty;
                            if (dragDistance < TouchEvent.SENSITIVE * TouchEvent.SENSITIVE)
                            {
                                taskBuffer_.Add(CreateTouchEvent(TouchEvent.CLICK,
                                    c));
                            }
                            else
                            {
                                // RELEASE is held back and appended after the drag events, because
                                // break skips the RELEASE below.
                                taskBufferLast =
                                    CreateTouchEvent(TouchEvent.RELEASE, c);
                                AddDragEvent(c, option, startPoint, tx, ty);
                                break;
                            }
                        }
                        // Reached after a CLICK, or when c was touched but has no start point; in
                        // the second case RELEASE comes without CLICK.
                        taskBuffer_.Add(CreateTouchEvent(TouchEvent.RELEASE, c));
                    }
                    else
                    {
                        // UP on a component not touched last cycle. If the first event of this
                        // cycle was a DOWN inside c, the full sequence DOWN, CLICK, RELEASE,
                        // OUTSIDE, LEAVE is sent at once, so a press and release within one cycle
                        // still click.
                        if (hitStart && start_.action == MotionEvent.ACTION_DOWN)
                        {
                            touchDownComponentId_ = c.id;
                            taskBuffer_.Add(CreateTouchEvent(
                                TouchEvent.DOWN, c));
                            taskBuffer_.Add(CreateTouchEvent(
                                TouchEvent.CLICK, c));
                            taskBuffer_.Add(CreateTouchEvent(
                                TouchEvent.RELEASE, c));
                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.OUTSIDE,
                                c));
                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.LEAVE,
                                c));
                        }
                        else
                        {
                            // Otherwise the release happened over c after starting elsewhere,
                            // giving OVER, RELEASE and OUTSIDE with no DOWN or CLICK.
                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.OVER, c));
                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.RELEASE,
                                c));
                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.OUTSIDE,
                                c));
                            break;
                        }
                    }
                    break;

                case MotionEvent.ACTION_MOVE:
                    // While c is touched and pressed, drag events follow; touched without a press
                    // gives a plain MOVE.
                    if (startState)
                    {
                        if (startStateIndex != -1)
                        {
                            var startPoint =
                                startTouchList_.ElementAt(startStateIndex);

                            AddDragEvent(c, option, startPoint, tx, ty);
                        }
                        else
                        {
                            taskBuffer_.Add(CreateTouchEvent(TouchEvent.MOVE, c));
                        }
                    }
                    else
                    {
                        // Entering c during a move sends OVER. If the first event of this cycle
                        // was a DOWN inside c, DOWN and a DRAG follow, and a fresh start point at
                        // the current position replaces any old one, so later drags are measured
                        // from here.
                        taskBuffer_.Add(CreateTouchEvent(TouchEvent.OVER, c));

                        if (hitStart && start_.action == MotionEvent.ACTION_DOWN)
                        {
                            touchDownComponentId_ = c.id;
                            taskBuffer_.Add(CreateTouchEvent(
                                TouchEvent.DOWN, c));
                            var e = CreateTouchEvent(
                                TouchEvent.DRAG, c);
                            // The DRAG offset is measured from start_; for example, start (10, 20)
                            // and current (25, 20) give dx 15 and dy 0.
                            e.dx = tx - startX;
                            e.dy = ty - startY;
                            taskBuffer_.Add(e);

                            if (startStateIndex != -1)
                            {
                                startTouchList_.RemoveElementAt(startStateIndex);
                            }
                            startTouchList_.Add(CreateTouchPoint(c.GetKey(),
                                tx, ty, c));
                            startStateIndex = startTouchList_.Size() - 1;
                        }
                    }
                    break;
            }

            if (taskBufferLast != null)
            {
                taskBuffer_.Add(taskBufferLast);
            }

            // Pinch events go to c only when both pinch start points lie inside c and the
            // accumulated distance change is not zero.
            if (multiTouchEnable_)
            {
                if ((pinchDistance_ / scale) != 0d)
                {
                    var psp = pinchStartPoint_;

                    if (CheckHitPointRect((int)((psp[0][0] - x_) / scale),
                            (int)((psp[0][1] - y_) / scale),
                            c.x, c.y, c.width, c.height)
                        && CheckHitPointRect((int)((psp[1][0] - x_) / scale),
                            (int)((psp[1][1] - y_) / scale),
                            c.x, c.y, c.width, c.height))
                    {
                        // Finds the end of the run of positive events added for c in this call, so
                        // pinch events go right after them and before any negative one.
                        var index = lastIndex;

                        for (; index < taskBuffer_.Size();
                            index++)
                        {
                            var e = taskBuffer_.ElementAt(index);
                            if (!e.IsPositive())
                            {
                                break;
                            }
                        }

                        // On the cycle where both pointers appear, MULTI_TOUCH with pinch 0 comes
                        // first.
                        if (pinchStart_)
                        {
                            var e =
                                CreateTouchEvent(TouchEvent.MULTI_TOUCH,
                                    c);
                            e.pinch = 0;
                            JSystem.Arraycopy(pinchStartPoint_[0], 0, e.pinchPointBegin_[0],
                                0, 2);
                            JSystem.Arraycopy(pinchStartPoint_[1], 0, e.pinchPointBegin_[1],
                                0, 2);
                            // These copies write the current pointers into the now array.
                            JSystem.Arraycopy(pinchPointer_[0], 0, e.pinchPointNow_[0], 0, 2);
                            JSystem.Arraycopy(pinchPointer_[1], 0, e.pinchPointNow_[1], 0, 2);
                            taskBuffer_.InsertElementAt(e, index++);
                        }

                        {
                            var e = CreateTouchEvent(TouchEvent.MULTI_TOUCH_DRAG, c);
                            // pinch is the distance change in local units; a growth of 30 pixels
                            // at ratio 150 gives 20. The start and current points stay in screen
                            // pixels.
                            e.pinch = (int)(pinchDistance_ / scale);
                            JSystem.Arraycopy(pinchStartPoint_[0], 0, e.pinchPointBegin_[0], 0, 2);
                            JSystem.Arraycopy(pinchStartPoint_[1], 0, e.pinchPointBegin_[1], 0, 2);
                            JSystem.Arraycopy(pinchPointer_[0], 0, e.pinchPointNow_[0], 0, 2);
                            JSystem.Arraycopy(pinchPointer_[1], 0, e.pinchPointNow_[1], 0, 2);
                            taskBuffer_.InsertElementAt(e, index++);
                        }

                        // Reset so the same change is not reported again, including to components
                        // handled later in the cycle.
                        pinchDistance_ = 0;
                    }
                }
            }

            // FLAG_CONSUME makes a hit return false, even though the events above were still
            // queued.
            if (c.Check(TouchComponent.FLAG_CONSUME))
            {
                return false;
            }
            return true;
        }

        /**
		 * Add the drag event of a component touched since the start point.
		 */
        private void AddDragEvent(TouchComponent c, TouchOption option,
            TouchPoint startPoint, int tx, int ty)
        {
            // Exactly one kind of event is chosen: GRID_DRAG when a grid step is set and at least
            // one whole cell was crossed, otherwise CELL_DRAG when dragCell is set, otherwise a
            // plain DRAG from the start point.
            var dragGridCountX = 0;
            var dragGridCountY = 0;

            if (option != null)
            {
                if (option.dragGridW > 0 || option.dragGridH > 0)
                {
                    // Grid distance is measured from the drag base, not from the press point.
                    float dragDistx = tx - startPoint.dragBaseX;
                    float dragDisty = ty - startPoint.dragBaseY;
                    if (option.dragGridW > 0)
                    {
                        // The cast truncates toward zero, so partial cells are not counted;
                        // dragGridW 40 and a distance of -95 give -2.
                        dragGridCountX =
                            (int)(dragDistx / option.dragGridW);
                    }
                    if (option.dragGridH > 0)
                    {
                        dragGridCountY =
                            (int)(dragDisty / option.dragGridH);
                    }
                }
            }

            if (dragGridCountX != 0 || dragGridCountY != 0)
            {
                var e =
                    CreateTouchEvent(TouchEvent.GRID_DRAG, c);
                e.dx = dragGridCountX;
                e.dy = dragGridCountY;
                taskBuffer_.Add(e);

                // Moving the base by whole cells keeps the remainder. A drag of 95 with width 40
                // reports 2 now, and the leftover 15 counts toward the next cell.
                startPoint.dragBaseX +=
                    dragGridCountX * option.dragGridW;
                startPoint.dragBaseY +=
                    dragGridCountY * option.dragGridH;
            }
            else if (option != null && option.dragCell != null)
            {
                // dragCell is read as follows: [0] and [1] are the origin, [2] and [3] the size,
                // [4] and [5] the cell counts across and down, and the optional [6] and [7] drive
                // the merge step below.
                var e =
                    CreateTouchEvent(TouchEvent.CELL_DRAG, c);

                // The cell index is the offset from the origin divided by the cell size. With
                // origin 0, width 300 and 3 columns, cells are 100 wide, so tx 250 maps to column
                // 2. With one column or fewer, dx keeps its initial value.
                if (option.dragCell[4] > 1)
                {
                    e.dx = (int)((tx - (float)option.dragCell[0])
                        / ((float)option.dragCell[2] / (float)option.dragCell[4]));
                }
                if (option.dragCell[5] > 1)
                {
                    e.dy = (int)((ty - (float)option.dragCell[1])
                        / ((float)option.dragCell[3] / (float)option.dragCell[5]));
                }

                // With [6] and [7], indexes strictly between cx and cx+cw collapse to cx, and
                // indexes at or past cx+cw shift down by cw-1, so a span of cells counts as one.
                // With cx 2 and cw 3, index 3 or 4 becomes 2 and index 5 becomes 3. The same pair
                // applies to dy.
                if (option.dragCell.Length > 7)
                {
                    var cx = option.dragCell[6];
                    var cw = option.dragCell[7];
                    if (cx < e.dx && e.dx < cx + cw)
                    {
                        e.dx = cx;
                    }
                    else if (e.dx >= cx + cw)
                    {
                        e.dx -= (cw - 1);
                    }

                    if (cx < e.dy && e.dy < cx + cw)
                    {
                        e.dy = cx;
                    }
                    else if (e.dy >= cx + cw)
                    {
                        e.dy -= (cw - 1);
                    }
                }

                // Results are clamped to the range 0 to count-1 on each axis.
                if (e.dx >= option.dragCell[4])
                {
                    e.dx = option.dragCell[4] - 1;
                }
                if (e.dx < 0)
                {
                    e.dx = 0;
                }
                if (e.dy >= option.dragCell[5])
                {
                    e.dy = option.dragCell[5] - 1;
                }
                if (e.dy < 0)
                {
                    e.dy = 0;
                }

                taskBuffer_.Add(e);
            }
            else
            {
                var e = CreateTouchEvent(
                    TouchEvent.DRAG, c);
                // Plain DRAG is an offset from the press point; start (100, 50) and current (130,
                // 40) give dx 30 and dy -10.
                e.dx = (int)(tx - startPoint.x);
                e.dy = (int)(ty - startPoint.y);
                taskBuffer_.Add(e);
            }
        }

        public virtual void BeginTouchRegist(Graphics g)
        {
            // Unlocks pooled components whose hasCount is zero or less so AddTouchComponent can
            // reuse them. It then relocks every component still in components_ or referenced by
            // either touch list, so live touches keep their component objects.
            for (var i = 0; i < componentBuffer_.Size(); i++)
            {
                var c = componentBuffer_.ElementAt(i);
                if (c.hasCount <= 0)
                {
                    c.isLock = false;
                }
            }

            for (var i = 0; i < components_.Size(); i++)
            {
                var c = components_.ElementAt(i);
                c.isLock = true;
                if (c.option != null)
                {
                    // The option of each kept component is locked alongside it.
                    c.option.Lock = true;
                }
            }
            for (var i = 0; i < startTouchList_.Size(); i++)
            {
                var c = startTouchList_.ElementAt(i).component;
                if (c != null)
                {
                    c.isLock = true;
                    if (c.option != null)
                    {
                        c.option.Lock = true;
                    }
                }
            }
            for (var i = 0; i < lastTouchList_.Size(); i++)
            {
                var c = lastTouchList_.ElementAt(i).component;
                if (c != null)
                {
                    c.isLock = true;
                    if (c.option != null)
                    {
                        c.option.Lock = true;
                    }
                }
            }

            // Registration opens only after the pool has been prepared.
            registTouch = true;
        }

        public virtual void EndTouchRegist(Graphics g)
        {
            registTouch = false;
        }

        public virtual void SetTouchRegistEnable(bool enable)
        {
            registTouch = enable;
        }

        internal void OnDraw(Graphics g)
        {
            // graphics_ is set only while Draw runs, so GetGameWidth and GetGameHeight take the
            // graphics scale into account only then.
            graphics_ = g;
            windowsScaleBackup_.Clear();
            windowsScaleGraphics_.Clear();

            // finally clears the window stacks even when Draw throws, so saved window scales never
            // carry over into the next draw.
            try
            {
                Draw(g);
            }
            finally
            {
                graphics_ = null;
                windowsScaleBackup_.Clear();
                windowsScaleGraphics_.Clear();
            }
        }

        /**
		 * Whether touch.
		 * @return true - Yes, false - No
		 */
        public bool IsTouch()
        {
            return touch_;
        }

        /**
		 * Whether multi touch enable.
		 * @return True - Enable, false - Disable
		 */
        public bool IsMultiTouchEnable()
        {
            return multiTouchEnable_;
        }

        /**
		 * Get touch component length.
		 * @return Touch component length.
		 */
        public int GetComponentLength()
        {
            var g = Graphics.GetCurrent();
            return components_.Size();
        }

        /**
		 * Get touch component.
		 * @param index An index of component list.
		 * @return Touch component.
		 */
        public TouchComponent GetComponent(int index)
        {
            var g = Graphics.GetCurrent();
            return components_.ElementAt(index);
        }

        /**
		 * Get touch component.
		 * @param id Id of component list.
		 * @param value Value of component list.
		 * @return Touch component.
		 */
        public TouchComponent GetComponent(int id, int value)
        {
            // Linear search in the priority order DoBegin set; when several components share id
            // and value, the first match wins.
            var size = GetComponentLength();
            for (var i = 0; i < size; i++)
            {
                var c = GetComponent(i);
                if (c.id == id && c.value == value)
                {
                    return c;
                }
            }
            return null;
        }

        /**
		 * Get touch component.
		 * @param id Id of component list.
		 * @return Touch component.
		 */
        public TouchComponent GetComponentId(int id)
        {
            // The first component with this id wins, whatever its value.
            var size = GetComponentLength();
            for (var i = 0; i < size; i++)
            {
                var c = GetComponent(i);
                if (c.id == id)
                {
                    return c;
                }
            }
            return null;
        }

        /**
		 * Whether is touch of ID.
		 * @return TRUE Touched / FALSE NOT touched.
		 */
        public bool CheckTouch(int id, int value)
        {
            // True when the component with this id and value received a positive event in the last
            // processed cycle.
            return CheckTouchKey(lastTouchList_,
                TouchComponent.GetKey(id, value));
        }

        /**
		 * Whether is touch of ID.
		 * @return TRUE Touched / FALSE NOT touched.
		 */
        public bool CheckTouch(int id)
        {
            // Matches by id only, limited to points whose component was registered under the
            // current UIComponent.
            return CheckTouchId(lastTouchList_, id);
        }

        /**
		 * Whether is first touch of ID.
		 * @return TRUE Touched / FALSE NOT touched.
		 */
        public bool CheckFirstTouch(int id, int value)
        {
            // True while a press that began on this component is still tracked.
            return CheckTouchKey(startTouchList_,
                TouchComponent.GetKey(id, value));
        }

        /**
		 * Whether is first touch of ID.
		 * @return TRUE Touched / FALSE NOT touched.
		 */
        public bool CheckFirstTouch(int id)
        {
            return CheckTouchId(startTouchList_, id);
        }

        private int SearchTouchKey(Vector<TouchPoint> list, long key)
        {
            for (var i = 0; i < list.Size(); i++)
            {
                if (list.ElementAt(i).key == key)
                {
                    return i;
                }
            }
            return -1;
        }

        private int SearchTouchId(Vector<TouchPoint> list, int id)
        {
            for (var i = 0; i < list.Size(); i++)
            {
                var p = list.ElementAt(i);
                // The point's component must also belong to the UI component current at the time
                // of the call, so equal ids in different UI components do not match.
                if (p.id == id && p.component.component == UIComponent.Current)
                {
                    return i;
                }
            }
            return -1;
        }

        private bool CheckTouchKey(Vector<TouchPoint> list, long key)
        {
            return SearchTouchKey(list, key) != -1;
        }

        private bool CheckTouchId(Vector<TouchPoint> list, int id)
        {
            return SearchTouchId(list, id) != -1;
        }

        /**
		 * Get touch event.
		 * @return Touch event.
		 */
        protected Vector<TouchEvent> GetTouchEventsId(int id)
        {
            return GetTouchEventsId(id, -1);
        }

        protected Vector<TouchEvent> GetTouchEventsId(int id, int type)
        {
            // Returns a new vector of matches in dispatch order; a type of -1 accepts any type.
            // During dispatch, only events not yet handed to OnTouchEvent are found.
            var events = new Vector<TouchEvent>();
            for (var i = 0; i < touchEvents_.Size(); i++)
            {
                var event_ = touchEvents_.ElementAt(i);
                if (event_.component.id != id)
                {
                    continue;
                }
                if (type == -1 || event_.type == type)
                {
                    events.Add(event_);
                }
            }
            return events;
        }

        /**
		 * Get touch event.
		 * @return Touch event.
		 */
        protected Vector<TouchEvent> GetTouchEventsKey(long key)
        {
            return GetTouchEventsKey(key, -1);
        }

        protected Vector<TouchEvent> GetTouchEventsKey(long key, int type)
        {
            var events = new Vector<TouchEvent>();
            for (var i = 0; i < touchEvents_.Size(); i++)
            {
                var event_ = touchEvents_.ElementAt(i);
                if (event_.component.GetKey() != key)
                {
                    continue;
                }
                if (type == -1 || event_.type == type)
                {
                    events.Add(event_);
                }
            }
            return events;
        }

        /**
		 * Get touch event.
		 * @return Touch event.
		 */
        protected TouchEvent GetTouchEventId(int id)
        {
            return GetTouchEventId(id, -1);
        }

        protected TouchEvent GetTouchEventId(int id, int type)
        {
            // Returns the first match in dispatch order, or null.
            for (var i = 0; i < touchEvents_.Size(); i++)
            {
                var event_ = touchEvents_.ElementAt(i);
                if (event_.component.id != id)
                {
                    continue;
                }
                if (type == -1 || event_.type == type)
                {
                    return event_;
                }
            }
            return null;
        }

        /**
		 * Get touch event.
		 * @return Touch event.
		 */
        protected TouchEvent GetTouchEventKey(long key)
        {
            return GetTouchEventKey(key, -1);
        }

        protected TouchEvent GetTouchEventKey(long key, int type)
        {
            for (var i = 0; i < touchEvents_.Size(); i++)
            {
                var event_ = touchEvents_.ElementAt(i);
                if (event_.component.GetKey() != key)
                {
                    continue;
                }
                if (type == -1 || event_.type == type)
                {
                    return event_;
                }
            }
            return null;
        }

        protected TouchEvent GetTouchEventFlag(int flag)
        {
            return GetTouchEventFlag(flag, -1);
        }

        protected TouchEvent GetTouchEventFlag(int flag, int type)
        {
            for (var i = 0; i < touchEvents_.Size(); i++)
            {
                var event_ = touchEvents_.ElementAt(i);
                // Selects events whose component has the given flag set.
                if (!event_.component.Check(flag))
                {
                    continue;
                }
                if (type == -1 || event_.type == type)
                {
                    return event_;
                }
            }
            return null;
        }

        protected Vector<TouchEvent> GetTouchEventsFlag(int flag)
        {
            return GetTouchEventsFlag(flag, -1);
        }

        protected Vector<TouchEvent> GetTouchEventsFlag(int flag, int type)
        {
            var events = new Vector<TouchEvent>();
            for (var i = 0; i < touchEvents_.Size(); i++)
            {
                var event_ = touchEvents_.ElementAt(i);
                if (!event_.component.Check(flag))
                {
                    continue;
                }
                if (type == -1 || event_.type == type)
                {
                    events.Add(event_);
                }
            }
            return events;
        }

        protected TouchEvent CreateTouchEvent(int type)
        {
            return CreateTouchEvent(type, null);
        }

        protected TouchEvent CreateTouchEvent(int type,
            TouchComponent component)
        {
            // MULTI_TOUCH types come from pool 1, so only they carry the pinch point arrays.
            var bufferIndex =
                (type == TouchEvent.MULTI_TOUCH
                    || type == TouchEvent.MULTI_TOUCH_DRAG) ? 1 : 0;
            // When every pooled event of this kind is already handed out, one more is added; the
            // pool never shrinks.
            if (touchEventBufferNum_[bufferIndex] >= touchEventBuffer_[bufferIndex].Size())
            {
                touchEventBuffer_[bufferIndex].Add(new TouchEvent());
            }

            var e = touchEventBuffer_[bufferIndex]
                .ElementAt(touchEventBufferNum_[bufferIndex]);
            touchEventBufferNum_[bufferIndex]++;

            // Pinch arrays are created once per pooled object and then reused.
            if (bufferIndex == 1 && e.pinchPointBegin_ == null)
            {
                e.pinchPointBegin_ = JTool.MakeArray<int[][]>(2, 2);
                e.pinchPointNow_ = JTool.MakeArray<int[][]>(2, 2);
            }

            // Init runs on every reuse, before type and component are assigned.
            e.Init();

            e.type = type;
            e.component = component;

            return e;
        }

        /**
		 * Set scale ratio.
		 * @param scale Scale ratio.
		 */
        public void SetScaleRatio(float scale)
        {
            // A percentage, where 100 draws one to one.
            scaleRatio_ = scale;
        }

        /**
		 * Get scale ratio.
		 * @return Scale ratio.
		 */
        public float GetScaleRatio()
        {
            return scaleRatio_;
        }

        /**
		 * Set X.
		 * @param x X.
		 */
        public void SetX(int x)
        {
            x_ = x;
        }

        /**
		 * Get X.
		 * @return X.
		 */
        public int GetX()
        {
            return x_;
        }

        /**
		 * Set Y.
		 * @param y Y.
		 */
        public void SetY(int y)
        {
            y_ = y;
        }

        /**
		 * Get Y.
		 * @return Y.
		 */
        public int GetY()
        {
            return y_;
        }

        /**
		 * Set width.
		 * @param width Width.
		 */
        public void SetWidth(int width)
        {
            width_ = width;
        }

        /**
		 * Get width.
		 * @return Width.
		 */
        public int GetWidth()
        {
            return width_;
        }

        /**
		 * Set height.
		 * @param height Height.
		 */
        public void SetHeight(int height)
        {
            height_ = height;
        }

        /**
		 * Get height.
		 * @return Height.
		 */
        public int GetHeight()
        {
            return height_;
        }

        /**
		 * Set X and Y.
		 * @param x X.
		 * @param y Y.
		 */
        public void SetLocation(int x, int y)
        {
            x_ = x;
            y_ = y;
        }

        /**
		 * Set width and height.
		 * @param width Width.
		 * @param height Height.
		 */
        public void SetSize(int width, int height)
        {
            width_ = width;
            height_ = height;
        }

        public int GetGameWidth()
        {
            // Surface width in game units, width*100/scaleRatio, with 0.01 added before truncation
            // to absorb float error; width 1080 at ratio 150 gives 720.
            var w = (int)(GetWidth() * 100 / GetScaleRatio() + 0.01f);
            // When the drawing Graphics uses a different scale, w is rescaled by scaleRatio over
            // the graphics scale; 720 at ratio 150 with graphics scale 75 becomes 720*100/50 =
            // 1440.
            if (graphics_ != null && graphics_.GetScale() != GetScaleRatio())
            {
                w = (int)(w * 100 / (graphics_.GetScale() * 100f / GetScaleRatio()));
            }
            return w;
        }

        public int GetGameHeight()
        {
            // Same computation as GetGameWidth, applied to the height.
            var h = (int)(GetHeight() * 100 / GetScaleRatio() + 0.01f);
            if (graphics_ != null && graphics_.GetScale() != GetScaleRatio())
            {
                h = (int)(h * 100 / (graphics_.GetScale() * 100f / GetScaleRatio()));
            }
            return h;
        }

        public void BeginWindow(Graphics g)
        {
            // Fits the game area into the viewport. Each axis gives a percentage capped at 100,
            // and the smaller one wins. A 720x1280 game in a 1080x960 viewport gives 66 and 133,
            // the second capped to 100, so the result is 66.
            var viewport = IApplication.GetCurrentApp().GetViewport();
            var w = GetGameWidth();
            var h = GetGameHeight();
            var wp = w * 100 / viewport[0];
            var hp = h * 100 / viewport[1];
            if (wp > 100)
            {
                wp = 100;
            }
            if (hp > 100)
            {
                hp = 100;
            }
            var scaleResult = wp > hp ? hp : wp;
            // At 100 the game already fits, so nothing is pushed. A matching EndWindow then
            // restores nothing, or pops an outer window's entry if one is pending.
            if (scaleResult == 100)
            {
                return;
            }

            // Saves g and its scale before scaling so EndWindow can restore them. The new scale is
            // the ratio times the fit percentage, for example 150 * 66 / 100 = 99.
            windowsScaleGraphics_.Add(g);
            windowsScaleBackup_.Add(g.GetScale());
            g.Scale(GetScaleRatio() * scaleResult / 100f);
        }

        public void EndWindow()
        {
            // Pops the most recent pair; with empty stacks it does nothing.
            if (windowsScaleBackup_.Count > 0 && windowsScaleGraphics_.Count > 0)
            {
                var scale = windowsScaleBackup_[windowsScaleBackup_.Count - 1];
                windowsScaleGraphics_.Last().Scale(scale);
                windowsScaleGraphics_.RemoveAt(windowsScaleGraphics_.Count - 1);
                windowsScaleBackup_.RemoveAt(windowsScaleBackup_.Count - 1);
            }
        }

        public bool IsWindowMode()
        {
            // True while a BeginWindow that changed the scale has not yet been undone in the
            // current draw.
            return windowsScaleBackup_.Count > 0 && windowsScaleGraphics_.Count > 0;
        }

        /**
		 * Whether the point is included in rectangle.
		 * @param x X coordinate of point.
		 * @param y Y coordinate of point.
		 * @param rcx X coordinate of rectangle.
		 * @param rcy Y coordinate of rectangle.
		 * @param rcw Width of rectangle.
		 * @param rch Height of rectangle.
		 */
        protected bool CheckHitPointRect(int x, int y,
            int rcx, int rcy, int rcw, int rch)
        {
            // Half-open rectangle: the left and top edges hit, the right and bottom do not, so a
            // 10-wide component at x 0 covers 0 to 9. A zero or negative size never hits.
            return (rcx <= x && x < rcx + rcw
                && rcy <= y && y < rcy + rch);
        }

        /**
		 * Received touch event.
		 * @param evt Event.
		 */
        private static MotionEventRecord onReceiveTouchEvent_tmp =
            new MotionEventRecord();

        /// <summary>
        /// Separate lock objects per entry point; this one guards this surface's copies into the
        /// static temporary record.
        /// </summary>
        private object OnReceiveTouchEvent_lock1 = new object();

        public virtual void OnReceiveTouchEvent(MotionEvent evt)
        {
            lock (OnReceiveTouchEvent_lock1)
            {
                // The platform event is copied first, with the touch offset applied, and then
                // processed as a record.
                onReceiveTouchEvent_tmp.Copy(this, evt);
                OnReceiveTouchEvent(onReceiveTouchEvent_tmp);
            }
        }

        private object OnReceiveTouchEvent_lock2 = new object();

        /**
		 * Received touch event.
		 * @param evt Event.
		 */
        public void OnReceiveTouchEvent(MotionEventRecord evt)
        {
            // The record overload is also reached from DoEnd's replay, after lock_ has been
            // cleared.
            lock (OnReceiveTouchEvent_lock2)
            {
                // While locked, the record is copied into the delay queue. When the queue is full
                // it grows by one pre-built record, and DoEnd replays and rewinds it.
                if (lock_)
                {
                    MotionEventRecord delay = null;
                    if (delayNum_ >= delay_.Length)
                    {
                        var tmp = new MotionEventRecord[delay_.Length + 1];
                        JSystem.Arraycopy(delay_, 0, tmp, 0, delay_.Length);
                        tmp[tmp.Length - 1] = new MotionEventRecord();
                        delay_ = tmp;
                    }
                    delay = delay_[delayNum_];
                    delay.Copy(this, evt);
                    delayNum_++;
                    return;
                }

                // The first event since DoEnd becomes start_, and later ones only replace last_,
                // so DoEvent sees both where the touch began and where it is now.
                if (start_.IsEmpty())
                {
                    start_.Copy(this, evt);
                }

                last_.Copy(this, evt);

                // Pinch tracking measures the distance between pointer ids 0 and 1 before and
                // after this event and accumulates the change while both are present.
                if (multiTouchEnable_)
                {
                    var action = evt.GetAction();
                    if (action == MotionEvent.ACTION_CANCEL
                        || action == MotionEvent.ACTION_OUTSIDE)
                    {
                        // CANCEL or OUTSIDE drops both pointers and the pending change.
                        pinchPointer_[0][2] = pinchPointer_[1][2] = -1;
                        pinchDistance_ = 0;
                    }
                    else
                    {
                        var dx0 = -1;
                        // dx0 is the distance between the previous event's pointers, or -1 if
                        // either was missing.
                        if (pinchPointer_[0][2] != -1
                                && pinchPointer_[1][2] != -1)
                        {
                            var dx = pinchPointer_[1][0] - pinchPointer_[0][0];
                            var dy = pinchPointer_[1][1] - pinchPointer_[0][1];
                            dx0 = (int)JMath.Sqrt(dx * dx + dy * dy);
                        }

                        // Slots are cleared and refilled from this event, so a pointer missing
                        // here ends the pinch.
                        pinchPointer_[0][2] = pinchPointer_[1][2] = -1;
                        var pointerCount =
                            evt.GetPointerCount();
                        for (var i = 0; i < pointerCount; i++)
                        {
                            var id = evt.GetPointerId(i);
                            // Only ids 0 and 1 take part; higher ids are ignored.
                            if (id >= 2)
                            {
                                continue;
                            }
                            // Pointer 0 or 1 is also left out when the action has every bit of the
                            // mask 6 or 262, respectively, set.
                            if ((id == 0) && (action & 6) == 6)
                            {
                                continue;
                            }
                            if ((id == 1) && (action & 262) == 262)
                            {
                                continue;
                            }
                            // The slot is chosen by the pointer's position i in the event, while
                            // its id is stored in slot element [2].
                            pinchPointer_[i][0] =
                                (int)evt.GetX(i);
                            // Y gets the same touch offset as MotionEventRecord.Copy, so pinch
                            // points and touch points share coordinates.
                            pinchPointer_[i][1] =
                                (int)evt.GetY(i) + (evt.IsMousePointer() ? 0 : GetTouchOffset());
                            pinchPointer_[i][2] = id;
                        }

                        var dx1 = -1;
                        if (pinchPointer_[0][2] != -1
                                && pinchPointer_[1][2] != -1)
                        {
                            var dx = pinchPointer_[1][0] - pinchPointer_[0][0];
                            var dy = pinchPointer_[1][1] - pinchPointer_[0][1];
                            dx1 = (int)JMath.Sqrt(dx * dx + dy * dy);
                        }

                        // Both pointers present now but not before: the start points are recorded
                        // and pinchStart_ is raised.
                        if (dx0 == -1 && dx1 != -1)
                        {
                            pinchStartPoint_[0][0] = pinchPointer_[0][0];
                            pinchStartPoint_[0][1] = pinchPointer_[0][1];
                            pinchStartPoint_[1][0] = pinchPointer_[1][0];
                            pinchStartPoint_[1][1] = pinchPointer_[1][1];
                            pinchStart_ = true;
                        }

                        // The change is accumulated only across consecutive events where both
                        // pointers are present. Distances of 100 then 130 add 30, and losing a
                        // pointer resets the total to 0.
                        if (dx0 == -1 || dx1 == -1)
                        {
                            pinchDistance_ = 0;
                        }
                        else
                        {
                            pinchDistance_ += dx1 - dx0;
                        }
                    }
                }
            }
        }

        private object OnReceiveTrackballEvent_lock = new object();

        /**
		 * Received trackball event.
		 * @param evt Event.
		 */
        public void OnReceiveTrackballEvent(MotionEvent evt)
        {
            // Takes the lock and does nothing else.
            lock (OnReceiveTrackballEvent_lock)
            {
            }
        }

        /**
		 * Key pressed.
		 * @param key Pressed key.
		 */
        public virtual void OnKeyDown(int key)
        {
        }

        /**
		 * Key Up.
		 * @param key Pressed key.
		 */
        public void OnKeyUp(int key)
        {
        }

        /**
		 * Received key event.
		 * @param key Event.
		 */
        public virtual void OnKeyDown(int keyCode, KeyEvent evt)
        {
        }

        /**
		 * Received key event.
		 * @param key Event.
		 */
        public virtual void OnKeyUp(int keyCode, KeyEvent evt)
        {
        }

        /**
		 * Received touch position.
		 * @param x X coordinates of the screen.
		 * @param y Y coordinates of the screen.
		 * @return Touch position.
		 */
        private static int[] screenTouchToLocal_result = new int[2];

        public int[] ScreenTouchToLocal(int x, int y)
        {
            // Returns a static array shared by every surface and every call, overwritten by the
            // next call, so copy the values to keep them. Y adds the touch offset before scaling:
            // y 400, y_ 0, offset -18 and ratio 200 give 191.
            double scale = scaleRatio_ / 100f;
            screenTouchToLocal_result[0] = (int)((x - x_) / scale);
            screenTouchToLocal_result[1] = (int)((y - y_ + GetTouchOffset())
                / scale);
            return screenTouchToLocal_result;
        }

        /**
		 * Received touch position.
		 * @param x X coordinates of the screen.
		 * @param y Y coordinates of the screen.
		 * @return Screen position.
		 */
        private static int[] localTouchToScreen_result = new int[2];

        public int[] LocalTouchToScreen(int x, int y)
        {
            // Inverse of ScreenTouchToLocal up to integer truncation, written into a different
            // shared static array.
            double scale = scaleRatio_ / 100f;
            localTouchToScreen_result[0] = (int)(x * scale + x_);
            localTouchToScreen_result[1] = (int)(y * scale + y_ - GetTouchOffset());
            return localTouchToScreen_result;
        }

        public int GetTouchOffset()
        {
            var canvas = Canvas.GetInstance();
            // touchOffset_ is scaled by dpi relative to 320 and by the application's resolution
            // ratio as a percentage; dpi 480 and ratio 100 give -18 * 1.5 = -27.
            var result = (int)(touchOffset_
                * Screen.dpi / 320f
                * IApplication.GetCurrentApp().GetResolutionScaleRatio() / 100f);
            // When not fullscreen and the status bar is at the top, its height is subtracted as
            // well.
            if (!canvas.IsFullscreen()
                && canvas.GetStatusBarPosition() == Canvas.STATUSBAR_TOP)
            {
                result -= canvas.GetStatusBarHeight();
            }

            return result;
        }

        /**
		 * Whether touch components can be registered.
		 */
        public virtual bool CanRegistComponent()
        {
            // The default allows every registration; subclasses may override it to refuse.
            return true;
        }

        /**
		 * Return touch event. 
		 * @param evt Touch event.
		 */
        protected abstract void OnTouchEvent(TouchEvent evt);

        /**
		 * Draw panel.
		 * @param g Graphics context.
		 */
        public abstract void Draw(Graphics g);

        /**
		 * Whether is game surface.
		 * @return True: Game surface
		 */
        public abstract bool IsGameSurface();

        /**
		 * Rotate screen.
		 */
        public abstract void RotateClear();
    }
}
