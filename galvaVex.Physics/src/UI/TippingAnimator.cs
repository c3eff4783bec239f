using System;
using System.Collections.Generic;
using System.Diagnostics;
using Eto.Forms;
using galvaVex.Physics.Solvers;
using Rhino;
using Rhino.Geometry;

namespace galvaVex.Physics.UI
{
    // Plays a solved trajectory back.
    //
    // Live, it posts a per-track world delta for the caller to apply; while you
    // scrub, it moves each track to the requested time.
    // One track per solved body. A single-body solve has one; a multi-body solve has
    // one per object, each playing its own trajectory.
    public class TippingAnimator
    {
        /// <summary>
        /// Ticks are requested every 1/60 s. Playback time comes from the stopwatch, so a late tick
        /// skips frames rather than slowing the animation.
        /// </summary>
        private const double PLAYBACK_FPS = 60.0;

        private readonly RhinoDoc _doc;
        private readonly PhysicsConduit _conduit;
        private readonly List<Track> _tracks = new List<Track>();
        private int _added;
        private UITimer _timer;
        private readonly Stopwatch _clock = new Stopwatch();
        private double _speed = 1.0;
        private bool _stopping;

        // Longest member trajectory.
        public double Duration { get; private set; }
        public int TrackCount { get { return _tracks.Count; } }

        // A per-track world delta, posted per track, never combined.
        public event EventHandler<TippingStepEventArgs> Stepped;

        // Fires whenever running playback is stopped, after the conduit has been reset.
        public event EventHandler Finished;

        // True only when the animation got to the end of that longest trajectory.
        public bool Completed { get; private set; }

        public bool IsRunning { get { return _timer != null; } }

        public TippingAnimator(RhinoDoc p_doc, PhysicsConduit p_conduit)
        {
            _doc = p_doc;
            _conduit = p_conduit;
        }

        public void Add(TippingTrajectory p_trajectory)
        {
            // Empty trajectories are never stored, so Start, BeginManual and JumpToEnd can always
            // read Frames[0] and the last frame. Each track keeps its place in the Add order, so a
            // step still names its own trajectory when an empty one before it was left out.
            int n_slot = _added++;
            if (p_trajectory == null || p_trajectory.Frames.Count == 0) { return; }
            _tracks.Add(new Track { Trajectory = p_trajectory, Slot = n_slot });
            if (p_trajectory.Duration > Duration) { Duration = p_trajectory.Duration; }
        }

        public void Start(double f_speed, Plane p_ground)
        {
            // A second Start while running is ignored, so only one timer ever drives OnTick.
            if (_tracks.Count == 0 || IsRunning) { return; }
            // A zero or negative speed falls back to real time.
            _speed = f_speed > 0.0 ? f_speed : 1.0;
            Completed = false;
            _conduit.GroundPlane = p_ground;
            // One marker is added per track, in track order, so Advance can address a track's
            // marker by its track index.
            _conduit.Animated.Clear();
            foreach (Track t in _tracks)
            {
                t.Index = 0;
                t.Applied = Transform.Identity;
                _conduit.Animated.Add(Marker(t.Trajectory.Frames[0]));
            }
            _conduit.Animating = true;
            _clock.Restart();

            _timer = new UITimer { Interval = 1.0 / PLAYBACK_FPS };
            _timer.Elapsed += OnTick;
            _timer.Start();
            _doc.Views.Redraw();
        }

        // Moves the animation to a given time -- the dialog's frame slider.
        //
        // Returns whether any track is still running. This is an index walk from
        // the current frame rather than a search: trajectories are monotonic in time.
        public bool SeekTo(double f_time)
        {
            bool v_running = false;
            for (int i = 0; i < _tracks.Count; i++)
            {
                Track t = _tracks[i];
                List<TippingFrame> v_frames = t.Trajectory.Frames;
                // The index moves forward or back to the last frame at or before the requested
                // time, never before frame 0.
                while (t.Index + 1 < v_frames.Count && v_frames[t.Index + 1].Time <= f_time)
                {
                    t.Index++;
                }
                while (t.Index > 0 && v_frames[t.Index].Time > f_time)
                {
                    t.Index--;
                }
                Advance(i, t, v_frames[t.Index]);
                if (t.Index + 1 < v_frames.Count) { v_running = true; }
            }
            return v_running;
        }

        public void BeginManual(Plane p_ground)
        {
            _conduit.GroundPlane = p_ground;
            _conduit.Animated.Clear();
            foreach (Track t in _tracks)
            {
                t.Index = 0;
                t.Applied = Transform.Identity;
                _conduit.Animated.Add(Marker(t.Trajectory.Frames[0]));
            }
            _conduit.Animating = true;
        }

        public void EndManual()
        {
            _conduit.Animating = false;
            _conduit.Animated.Clear();
        }

        public void JumpToEnd()
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                Track t = _tracks[i];
                List<TippingFrame> v_frames = t.Trajectory.Frames;
                t.Index = v_frames.Count - 1;
                Advance(i, t, v_frames[t.Index]);
            }
        }

        public void Stop()
        {
            if (_timer == null) { return; }
            _timer.Stop();
            _timer.Elapsed -= OnTick;
            _timer.Dispose();
            _timer = null;
            // This is cleared here so the ticks of a later Start are not swallowed by the guard in
            // OnTick.
            _stopping = false;
            _clock.Stop();
            _conduit.Animating = false;
            _conduit.Animated.Clear();
            _doc.Views.Redraw();
            // The handler is copied first so an unsubscribe between the check and the call cannot
            // leave it null.
            EventHandler handler = Finished;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        private void OnTick(object p_sender, EventArgs p_args)
        {
            if (_stopping) { return; }
            // Wall time is scaled by speed. At speed 2, one second of clock time plays two seconds
            // of trajectory.
            double v_time = _clock.Elapsed.TotalSeconds * _speed;
            bool v_running = true;
            for (int i = 0; i < _tracks.Count; i++)
            {
                Track t = _tracks[i];
                List<TippingFrame> v_frames = t.Trajectory.Frames;
                while (t.Index + 1 < v_frames.Count && v_frames[t.Index + 1].Time <= v_time)
                {
                    t.Index++;
                }
                Advance(i, t, v_frames[t.Index]);
                // Any track with frames still ahead clears the flag, so the shutdown below happens
                // only once every track sits on its last frame.
                if (t.Index + 1 < v_frames.Count) { v_running = false; }
            }
            _doc.Views.Redraw();
            if (!v_running) { return; }

            // Every trajectory has reached its final pose: mark completion and shut
            // down on the UI thread.
            Completed = true;
            _stopping = true; // the *next* tick is already queued; make it a no-op
            _timer.Stop();
            // Stop is deferred rather than called from inside the timer's own Elapsed handler. It
            // disposes the timer and raises Finished on the UI thread.
            Application.Instance.AsyncInvoke(Stop);
        }

        // Folds one body's frame into its pose marker, and -- when the frame actually
        // moved the body -- reports the difference as a per-track world delta.
        private void Advance(int n_index, Track p_track, TippingFrame p_frame)
        {
            // The marker is only updated when one exists for this track. The delta is still posted
            // either way.
            if (n_index < _conduit.Animated.Count)
            {
                AnimatedBody v_body = _conduit.Animated[n_index];
                v_body.CenterOfMass = p_frame.CenterOfMass;
                v_body.Pivot = p_frame.Pivot;
                v_body.HasPivot = p_frame.HasPivot;
            }

            Transform v_base;
            // Applied is the pose last reported for this track, so the delta is the frame's pose
            // relative to it. If Applied is a 5-unit X move and the frame is an 8-unit X move, the
            // posted delta is 3 units. A non-invertible Applied posts nothing and stays unchanged.
            if (!p_track.Applied.TryGetInverse(out v_base)) { return; }
            Transform v_delta = p_frame.Xform * v_base;
            // A repeated pose raises no event and leaves Applied as it is.
            if (v_delta.Equals(Transform.Identity)) { return; }

            p_track.Applied = p_frame.Xform;
            EventHandler<TippingStepEventArgs> v_handler = Stepped;
            if (v_handler != null)
            {
                v_handler(this, new TippingStepEventArgs
                {
                    TrackIndex = p_track.Slot,
                    Delta = v_delta,
                    Frame = p_frame
                });
            }
        }

        private sealed class Track
        {
            public TippingTrajectory Trajectory;
            public int Slot;
            public int Index;
            /// <summary>
            /// This starts at identity, so a track's first posted delta is its frame's whole
            /// transform.
            /// </summary>
            public Transform Applied = Transform.Identity;
        }

        private static AnimatedBody Marker(TippingFrame p_frame)
        {
            return new AnimatedBody
            {
                CenterOfMass = p_frame.CenterOfMass,
                Pivot = p_frame.Pivot,
                HasPivot = p_frame.HasPivot
            };
        }

    }
}
