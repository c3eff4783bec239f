using Eto.Drawing;
using Font = Eto.Drawing.Font;
using Eto.Forms;

using Jitter2.LinearMath;

using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Text;

using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
using galvaVex.Physics.Solvers;

namespace galvaVex.Physics.UI
{
	/// <summary>
	/// One modeless dialog that follows the command settings.
	/// Analysis and motion are separate actions.
	/// </summary>
	public class BalanceSimulationForm : Form
	{
		private sealed class BodyTrajectory
		{
			public BodyResult Entry;
			public TippingTrajectory Trajectory;
			/// <summary>Loads on this body, moved with its motion for display.</summary>
			public List<ExternalLoad> Loads;
		}

		#region Nested: original object state

		/// <summary>The object's geometry before simulation, so the motion can be undone.</summary>
		private sealed class OriginalState
		{
			public Guid Id;
			public GeometryBase Geometry;
		}

		/// <summary>One row of the object list. A snapshot at rebuild time.</summary>
		private sealed class TargetRow
		{
			private readonly BalanceSimulationForm _form;

			public TargetRow(BalanceSimulationForm p_form, Guid p_id, ObjectKind e_kind, string s_name, string s_layer,
				 string s_material, string s_mass, string s_density, string s_friction, bool b_fixed)
			{
				_form = p_form;
				Id = p_id;
				Kind = e_kind;
				Name = s_name;
				Layer = s_layer;
				Material = s_material;
				Mass = s_mass;
				MassValue = LeadingNumber(s_mass);
				_density = s_density;
				DensityValue = LeadingNumber(s_density);
				_friction = s_friction;
				FrictionValue = LeadingNumber(s_friction);
				_fixed = b_fixed;
			}

			public Guid Id { get; }
			/// <summary>Used when sorting so each kind keeps its own order.</summary>
			public ObjectKind Kind { get; }
			/// <summary>Read on every repaint, so a language switch shows at once.</summary>
			public Image TypeIcon { get { return ObjectTypeIcon.Image(Kind); } }
			public string Name { get; }
			public string Layer { get; }
			public string Material { get; }
			public string Mass { get; }
			/// <summary>The mass as a number, so the column sorts by size and not as text.</summary>
			public double MassValue { get; }
			public double DensityValue { get; }
			public double FrictionValue { get; }

			/// <summary>The number at the start of a text, or NaN when there is none.</summary>
			private static double LeadingNumber(string s_text)
			{
				// Null and empty text have no number.
				if(string.IsNullOrEmpty(s_text))
					return double.NaN;
				int a = 0;
				// Collects digits, dots, commas and signs from the start. For example, "12.5 g"
				// gives "12.5", "-" gives "-", and that fails to parse.
				while(a < s_text.Length && (char.IsDigit(s_text[a]) || s_text[a] == '.' || s_text[a] == ','
					 || s_text[a] == '-' || s_text[a] == '+'))
					a++;
				double f;
				// Tries the current culture first, then the invariant culture. Both failing gives
				// NaN, which sorts last.
				if(!double.TryParse(s_text.Substring(0, a), System.Globalization.NumberStyles.Float,
					 System.Globalization.CultureInfo.CurrentCulture, out f)
					&& !double.TryParse(s_text.Substring(0, a), System.Globalization.NumberStyles.Float,
					 System.Globalization.CultureInfo.InvariantCulture, out f))
					return double.NaN;
				return f;
			}

			private readonly string _density;
			private readonly string _friction;
			/// <summary>
			/// The row is a snapshot, so the getter keeps the old text. The setter passes the value
			/// to the form, which rebuilds the list.
			/// </summary>
			public string Density { get { return _density; }  set { _form.SetOverride(Id, value, true); } }
			public string Friction { get { return _friction; }  set { _form.SetOverride(Id, value, false); } }
			private readonly bool _fixed;
			/// <summary>
			/// A null from the cell counts as not fixed.
			/// </summary>
			public bool? Fixed { get { return _fixed; }  set { _form.SetFixed(Id, value == true); } }
		}

		/// <summary>One external load, shown as a row.</summary>
		private sealed class ForceRow
		{
			private readonly ExternalLoad _load;

			public ForceRow(ExternalLoad p_load, int n_index)
			{
				_load = p_load;
				// An empty name is filled from the row index and written to the load itself, so it
				// persists.
				if(string.IsNullOrEmpty(p_load.Name))
					p_load.Name = "F" + (n_index + 1);
			}

			public string Name { get { return _load.Name; }
				set
				{
					// An empty or whitespace name is refused, and the old name stays.
					if(!string.IsNullOrWhiteSpace(value))
						_load.Name = value.Trim();
				}
			}

			public string Point { get { return Format(_load.Point.X, _load.Point.Y, _load.Point.Z, "F1"); }
				set
				{
					double f_x, f_y, f_z;
					if(TryParse(value, out f_x, out f_y, out f_z))
						_load.Point = new Point3d(f_x, f_y, f_z);
				}
			}

			public string Direction { get { return Format(_load.Direction.X, _load.Direction.Y, _load.Direction.Z, "F2"); }
				set
				{
					double f_x, f_y, f_z;
					if(!TryParse(value, out f_x, out f_y, out f_z))
						return;
					Vector3d v_direction = new Vector3d(f_x, f_y, f_z);
					// Unitize fails on a zero vector. Then the old direction stays.
					if(v_direction.Unitize())
						_load.Direction = v_direction;
				}
			}

			public string Newton { get { return _load.Newton.ToString("F3"); }
				set
				{
					double f_value;
					// Negative forces are refused. Zero is allowed.
					if(double.TryParse(value, System.Globalization.NumberStyles.Float, CultureInfo.CurrentCulture, out f_value) && f_value >= 0)
						_load.Newton = f_value;
				}
			}

			private static string Format(double f_x, double f_y, double f_z, string s_format)
			{
				return f_x.ToString(s_format, CultureInfo.InvariantCulture) + ", " + f_y.ToString(s_format, CultureInfo.InvariantCulture)
				   + ", " + f_z.ToString(s_format, CultureInfo.InvariantCulture);
			}

			private static bool TryParse(string s_text, out double f_x, out double f_y, out double f_z)
			{
				f_x = f_y = f_z = 0;
				if(string.IsNullOrWhiteSpace(s_text))
					return false;
				// Values are split on commas. A value written with a decimal comma gives more than
				// three parts and is refused.
				string[] v_parts = s_text.Split(',');
				if(v_parts.Length != 3)
					return false;
				CultureInfo v_culture = CultureInfo.InvariantCulture;
				return double.TryParse(v_parts[0].Trim(), System.Globalization.NumberStyles.Float, v_culture, out f_x)
				   && double.TryParse(v_parts[1].Trim(), System.Globalization.NumberStyles.Float, v_culture, out f_y)
				   && double.TryParse(v_parts[2].Trim(), System.Globalization.NumberStyles.Float, v_culture, out f_z);
			}
		}

		#endregion

		#region Settings keys and layout sizes

		private const string KEY_ACCURACY = "FormAccuracy";
		private const string KEY_GROUND = "FormGround";
		private const string KEY_BODIES = "FormBodies";
		private const string KEY_PHYSICS = "FormPhysics2";
		private const string KEY_SHOW_LABELS = "FormShowLabels";
		private const string KEY_SHOW_SUPPORT = "FormShowSupport";
		private const string KEY_SHOW_CENTER = "FormShowCenter";
		private const string KEY_SHOW_FORCE = "FormShowForce";
		private const string KEY_SEQ_FOLDER = "SequenceFolder";
		private const string KEY_SEQ_PREFIX = "SequencePrefix";
		private const string KEY_SEQ_PNG = "SequencePng";
		private const string KEY_SEQ_TRANSPARENT = "SequenceTransparent";
		private const string KEY_SEQ_FPS = "SequenceFps";
		private const string KEY_PUSH_HEIGHT = "FormPushHeight";
		private const string KEY_FORCE_NEWTON = "FormForceNewton";
		private const string KEY_LIVE_UPDATE = "FormLiveUpdate";
		private const string KEY_SUSTAINED = "FormSustained";
		private const string KEY_FAST_SOLVE = "FormFastSolve";
		private const string KEY_SPEED = "FormAnimationSpeed";
		private const string KEY_SHOW_ANIMATION = "FormShowAnimation";
		private const string KEY_GROUND_LEVEL = "FormGroundLevel";
		private const string KEY_MARGINAL_ANGLE = "FormMarginalAngle";
		private const string KEY_LIST_HEIGHT = "FormListHeight";

		// The list never gets smaller than this.
		private const int LIST_MIN_HEIGHT = 115;
		private const int GRIP_HEIGHT = 10;
		private const int GRIP_WIDTH = 14;
		// Physics dropdown indices.
		private const int PHYSICS_SETTLE = 2;
		private const int PHYSICS_ENGINE = 3;
		private const int PHYSICS_DROP_WIDTH = 280;

		private int _savedAccuracy;
		private int _savedGround;
		private int _savedBodies;
		private int _savedPhysics;
		private bool _savedSustained;
		private bool _savedFastSolve;

		#endregion

		// One dialog at a time. A second command reuses it.
		private static BalanceSimulationForm _instance;
		private readonly RhinoDoc _doc;

		// Milliseconds between passes over the objects.
		private const long WATCH_INTERVAL_MS = 400;

		// Draws the analysis overlay in the viewports.
		private readonly PhysicsConduit _conduit = new PhysicsConduit();

		// Live analysis settings.
		private readonly AnalysisOptions _options = new AnalysisOptions();
		private readonly List<Guid> _targets = new List<Guid>();
		// Per-Guid override dictionaries, edited in the object list and passed to the resolvers.
		private readonly Dictionary<Guid, double> _densityOverride = new Dictionary<Guid, double>();
		private readonly Dictionary<Guid, double> _frictionOverride = new Dictionary<Guid, double>();
		private readonly HashSet<Guid> _fixedObjects = new HashSet<Guid>();
		private readonly List<ExternalLoad> _loads = new List<ExternalLoad>();
		/// <summary>The point each load started at, so Reset can put it back when its body moved.</summary>
		private readonly List<Point3d?> _loadOrigin = new List<Point3d?>();
		private int _nextLoadNumber = 1;
		private readonly MassCache _massCache = new MassCache();

		// One per body, from the last simulation.
		private readonly List<BodyTrajectory> _trajectories = new List<BodyTrajectory>();

		// Last stamp seen per object, so the idle watch notices edits that raise no document event.
		private readonly Dictionary<Guid, string> _seenStamp = new Dictionary<Guid, string>();
		private readonly Stopwatch _watchClock = Stopwatch.StartNew();

		// Saved values, read before the controls exist.
		private SequenceOptions _sequence = new SequenceOptions();
		private int _savedSpeed = 3;
		private double _savedForceNewton = 1.0;
		private bool _savedLiveUpdate = true;
		private bool _savedShowAnimation = true;
		private int _savedListHeight = 170;
		private bool _savedShowLabels = true;
		private bool _savedShowSupport = true;
		private bool _savedShowCenter = true;
		private bool _savedShowForce = true;
		private List<TargetRow> _rows = new List<TargetRow>();
		private int _sortColumn = -1;
		private bool _sortDescending;
		private bool _selectionSyncQueued;
		private bool _syncingSelection;
		private readonly List<string> _headers = new List<string>();

		// The transform applied to each target since its original state, in the same order as the targets.
		private readonly List<Transform> _applied = new List<Transform>();

		// One snapshot per row, taken when the dialog first moves that object. Index matches the row.
		private readonly List<OriginalState> _origin = new List<OriginalState>();

		// Set while a sequence export runs, and when it is asked to stop.
		private bool _exporting;
		private bool _stopExport;

		// Set while a solve runs, and when Escape or Stop asks it to end.
		private bool _solving;
		private bool _stopSolve;
		// Progress is drawn at most every PROGRESS_INTERVAL seconds; the dialog opens after PROGRESS_POPUP_DELAY seconds.
		private const double PROGRESS_INTERVAL = 0.1;
		private Stopwatch _progressSince;
		private double _progressDrawn;
		private const double PROGRESS_POPUP_DELAY = 0.4;
		private SolveProgressDialog _progressDialog;
		private double _lastSolveSeconds;
		// Longest motion of the last simulation, offered as the sequence length.
		private double _lastDuration;

		// Set while a solve is run only for its trajectories, without moving the objects.
		private bool _solveOnly;

		private TippingAnimator _animator;
		private string _motionCompact;
		// Set while the dialog moves objects so the change events do not come back as a Refresh.
		private bool _suppressEvents;
		/// <summary>Groups the undos of one animation, so ctrl+z takes them back as one step.</summary>
		private uint _animationUndo;

		#region UI

		private GridView _list;
		private GridView _forceList;
		// The list above, the options below, so the user can trade space between them.
		private Splitter _splitter;
		// The line between the two, drawn by us and dragged to resize the list.
		private Drawable _listGrip;
		private UITimer _gripTimer;
		private float _gripStartY;
		private int _gripStartPosition;
		private bool _gripHot;
		private Label _summary;
		private TextArea _report;

		private DropDown _accuracy;
		private DropDown _ground;
		private DropDown _bodies;
		private DropDown _speed;
		private DropDown _physics;
		private Eto.Forms.NumericStepper _pushHeight;
		private Eto.Forms.NumericStepper _forceNewton;
		private Eto.Forms.NumericStepper _groundLevel;
		private Eto.Forms.NumericStepper _marginalAngle;
		private Button _editForce;
		private Button _removeForce;
		private Button _analyze;
		private Button _simulate;
		private Button _reset;
		private Button _sequenceButton;
		private CheckBox _liveUpdate;
		private CheckBox _sustained;
		private CheckBox _showAnimation;
		private CheckBox _fastSolve;
		private CheckBox _showLabels;
		private CheckBox _showSupport;
		private CheckBox _showCenter;
		private CheckBox _showForce;

		// Last completed analysis, for the overlay and the sequence export.
		private AnalysisResult _result;

		#endregion

		// Set while an analysis, solve or export runs, so nothing starts a second one inside it.
		private bool _busy;

		// The verdict under the external loads, for the summary line.
		private string _loadVerdict;
		// True while the last result came from the multi-body engine, for the overlay wording.
		private bool _engineResult;

		// Last resolved external load and its verdict, for the arrow line and the report.
		private ExternalForceResult _force;

		public static void ShowForm(RhinoDoc p_doc)
		{
			// An open dialog for another document is closed, since the dialog holds only one
			// document.
			if(_instance != null && !_instance.IsDisposed && !ReferenceEquals(_instance._doc, p_doc))
			{
				_instance.Close();
				_instance = null;
			}

			if(_instance == null || _instance.IsDisposed)
			{
				_instance = new BalanceSimulationForm(p_doc);
				_instance.Owner = RhinoEtoApp.MainWindow;
				_instance.Show();
			}
			else
				_instance.BringToFront();

			// Shows at once, before the analysis below runs.
			_instance.ShowBusyState();
			BalanceSimulationForm v_form = _instance;
			// Queued, so the "Analyzing" line appears before the analysis blocks the thread.
			Application.Instance.AsyncInvoke(() =>
				{
					// The dialog can be closed before the queued call runs.
					if(v_form != null && !v_form.IsDisposed)
						v_form.Refresh();
				});
		}

		#region Construction

		private BalanceSimulationForm(RhinoDoc p_doc)
		{
			_doc = p_doc;
			Title = GL.STR("Balance form title");
			Maximizable = false;
			Minimizable = false;
			Resizable = true;
			ShowInTaskbar = false;
			WindowStyle = WindowStyle.Default;
			Padding = new Padding(8);
			MinimumSize = new Size(510, 620);

			BuildLayout();
			HookDocument();
			_conduit.Enabled = true;
		}

		private static PersistentSettings Settings
		{
			// Instance is null during unit tests and in headless callers.
			get { return lorneVo_Plugin.Instance?.Settings; }
		}

		private void LoadSettings()
		{
			// The option lists use the same dictionaries as the form, so an edit in the grid
			// reaches the resolvers without copying.
			_options.DensityOverrides = _densityOverride;
			_options.FrictionOverrides = _frictionOverride;
			_options.FixedObjects = _fixedObjects;

			PersistentSettings v_settings = Settings;
			// Without a plugin instance the defaults above stay in place, but the override
			// dictionaries are still connected.
			if(v_settings == null)
				return;

			_savedAccuracy = Clamp(v_settings.GetInteger(KEY_ACCURACY, 0), 2);
			_savedGround = Clamp(v_settings.GetInteger(KEY_GROUND, 0), 3);
			_savedBodies = Clamp(v_settings.GetInteger(KEY_BODIES, 0), 4);
			// A stale value past the end of the list falls back to Auto.
			_savedPhysics = Clamp(v_settings.GetInteger(KEY_PHYSICS, 0), 4);
			_savedForceNewton = v_settings.GetDouble(KEY_FORCE_NEWTON, 1.0);
			_savedLiveUpdate = v_settings.GetBool(KEY_LIVE_UPDATE, true);
			// A saved height under the minimum is raised to 115.
			_savedListHeight = Math.Max(LIST_MIN_HEIGHT, v_settings.GetInteger(KEY_LIST_HEIGHT, 170));
			_savedSustained = v_settings.GetBool(KEY_SUSTAINED, false);
			_savedFastSolve = v_settings.GetBool(KEY_FAST_SOLVE, false);
			// The limit is the length of SPEEDS, so index 3 (1x) remains the default when the
			// setting is missing.
			_savedSpeed = Clamp(v_settings.GetInteger(KEY_SPEED, 3), SPEEDS.Length);
			_savedShowAnimation = v_settings.GetBool(KEY_SHOW_ANIMATION, true);
			_savedShowLabels = v_settings.GetBool(KEY_SHOW_LABELS, true);
			_savedShowSupport = v_settings.GetBool(KEY_SHOW_SUPPORT, true);
			_savedShowCenter = v_settings.GetBool(KEY_SHOW_CENTER, true);
			_savedShowForce = v_settings.GetBool(KEY_SHOW_FORCE, true);
			_sequence.Folder = v_settings.GetString(KEY_SEQ_FOLDER, "");
			_sequence.Prefix = v_settings.GetString(KEY_SEQ_PREFIX, "frame");
			_sequence.Png = v_settings.GetBool(KEY_SEQ_PNG, true);
			_sequence.Transparent = v_settings.GetBool(KEY_SEQ_TRANSPARENT, false);
			// A limit of 121 allows 0 to 120 frames per second. Anything else falls back to 0.
			_sequence.Fps = Clamp(v_settings.GetInteger(KEY_SEQ_FPS, 30), 121);
			_options.PushHeight = v_settings.GetDouble(KEY_PUSH_HEIGHT, 0.0);
			_options.GroundLevel = v_settings.GetDouble(KEY_GROUND_LEVEL, 0.0);
			_options.MarginalAngle = v_settings.GetDouble(KEY_MARGINAL_ANGLE, 5.0);

			// Index 1 is Fast, and every other index is Exact.
			_options.Accuracy = _savedAccuracy == 1 ? AccuracyMode.Fast : AccuracyMode.Exact;
			// 1 is world XY, 2 is the construction plane, and every other value is Auto.
			_options.Ground = _savedGround == 1 ? GroundMode.WorldXY : _savedGround == 2 ? GroundMode.FromCPlane : GroundMode.DominantObject;
			_options.Bodies = BodiesFrom(_savedBodies);
		}

		private CheckBox Toggle(string s_text, string s_tooltip, bool b_checked)
		{
			CheckBox v_box = new CheckBox { Text = s_text, ToolTip = s_tooltip, Checked = b_checked };
			v_box.CheckedChanged += (s, e) =>
				{
					ApplyDisplayToggles();
					SaveSettings();
					// The conduit re-reads the flags each frame. A redraw makes the change show now.
					_doc.Views.Redraw();
				};
			return v_box;
		}

		/// <summary>Copies the view toggles onto the conduit, so every window follows the same choice.</summary>
		private void ApplyDisplayToggles()
		{
			if(_showLabels != null)
				_conduit.ShowLabels = _showLabels.Checked == true;
			if(_showSupport != null)
				_conduit.ShowSupport = _showSupport.Checked == true;
			if(_showCenter != null)
				_conduit.ShowCenter = _showCenter.Checked == true;
			if(_showForce != null)
				_conduit.ShowForce = _showForce.Checked == true;
		}

		/// <summary>Maps the bodies dropdown index to its mode.</summary>
		private static BodyMode BodiesFrom(int n_index)
		{
			switch(n_index)
			{
				case 1: return BodyMode.ByTopGroup;
				case 2: return BodyMode.ByProximity;
				case 3: return BodyMode.Separate;
				default: return BodyMode.AllAsOne;
			}
		}

		private void SaveSettings()
		{
			PersistentSettings v_settings = Settings;
			if(v_settings == null || _accuracy == null)
				return;

			v_settings.SetInteger(KEY_ACCURACY, _accuracy.SelectedIndex);
			v_settings.SetInteger(KEY_GROUND, _ground.SelectedIndex);
			v_settings.SetInteger(KEY_BODIES, _bodies.SelectedIndex);
			if(_physics != null)
				v_settings.SetInteger(KEY_PHYSICS, _physics.SelectedIndex);
			v_settings.SetDouble(KEY_PUSH_HEIGHT, _pushHeight.Value);
			v_settings.SetDouble(KEY_GROUND_LEVEL, _groundLevel.Value);
			v_settings.SetDouble(KEY_MARGINAL_ANGLE, _marginalAngle.Value);
			v_settings.SetDouble(KEY_FORCE_NEWTON, _forceNewton.Value);
			v_settings.SetBool(KEY_LIVE_UPDATE, _liveUpdate.Checked == true);
			v_settings.SetBool(KEY_SUSTAINED, _sustained.Checked == true);
			if(_fastSolve != null) v_settings.SetBool(KEY_FAST_SOLVE, _fastSolve.Checked == true);
			if(_speed != null) v_settings.SetInteger(KEY_SPEED, _speed.SelectedIndex);
			if(_showAnimation != null) v_settings.SetBool(KEY_SHOW_ANIMATION, _showAnimation.Checked == true);
			if(_showLabels != null) v_settings.SetBool(KEY_SHOW_LABELS, _showLabels.Checked == true);
			if(_showSupport != null) v_settings.SetBool(KEY_SHOW_SUPPORT, _showSupport.Checked == true);
			if(_showCenter != null) v_settings.SetBool(KEY_SHOW_CENTER, _showCenter.Checked == true);
			if(_showForce != null) v_settings.SetBool(KEY_SHOW_FORCE, _showForce.Checked == true);
			// A position under the list's minimum is not saved.
			if(_splitter != null && _splitter.Position >= LIST_MIN_HEIGHT)
				v_settings.SetInteger(KEY_LIST_HEIGHT, _splitter.Position);
			v_settings.SetString(KEY_SEQ_FOLDER, _sequence.Folder ?? "");
			v_settings.SetString(KEY_SEQ_PREFIX, _sequence.Prefix ?? "frame");
			v_settings.SetBool(KEY_SEQ_PNG, _sequence.Png);
			v_settings.SetBool(KEY_SEQ_TRANSPARENT, _sequence.Transparent);
			v_settings.SetInteger(KEY_SEQ_FPS, _sequence.Fps);

			// The document keeps its own copy of the settings.
			SaveDocumentState();
		}

		private static int Clamp(int n_value, int n_count)
		{
			// Any index outside 0..n_count-1 falls back to 0. For example, Clamp(5, 4) gives 0 and
			// Clamp(3, 4) gives 3.
			return n_value < 0 || n_value >= n_count ? 0 : n_value;
		}

		#region Persisted state

		/// <summary>The number after the highest "F" name, so a new load never repeats a saved name.</summary>
		private static int NextLoadNumber(IList<ExternalLoad> v_loads)
		{
			int n_next = 1;
			foreach(ExternalLoad v_load in v_loads)
			{
				string s_name = v_load?.Name;
				int n_number;
				// A name counts only when "F" is followed by digits alone. For example, F3 and F7
				// give 8. "Fx" and "f2" do not count.
				if(!string.IsNullOrEmpty(s_name) && s_name[0] == 'F' && int.TryParse(s_name.Substring(1), out n_number) && n_number >= n_next)
					n_next = n_number + 1;
			}
			return n_next;
		}

		// Keys of the settings stored in the document.
		private const string DOC_ACCURACY = "accuracy";
		private const string DOC_GROUND = "ground";
		private const string DOC_BODIES = "bodies";
		private const string DOC_PHYSICS = "physics";
		private const string DOC_PUSH_HEIGHT = "pushHeight";
		private const string DOC_GROUND_LEVEL = "groundLevel";
		private const string DOC_MARGINAL_ANGLE = "marginalAngle";
		private const string DOC_FORCE_NEWTON = "forceNewton";
		private const string DOC_LIVE_UPDATE = "liveUpdate";
		private const string DOC_SUSTAINED = "sustained";
		private const string DOC_FAST_SOLVE = "fastSolve";
		private const string DOC_SPEED = "speed";
		private const string DOC_SHOW_ANIMATION = "showAnimation";
		private const string DOC_SHOW_LABELS = "showLabels";
		private const string DOC_SHOW_SUPPORT = "showSupport";
		private const string DOC_SHOW_CENTER = "showCenter";
		private const string DOC_SHOW_FORCE = "showForce";

		// Set while a document's state is being rebuilt, so the rebuild never writes back what it is reading.
		private bool _restoring;

		/// <summary>
		/// Brings back the objects, settings and loads a document was left with.
		/// </summary>
		private void LoadDocumentState()
		{
			BalanceState v_state = BalanceState.Read(_doc);
			if(!v_state.HasAnything)
				return;

			// Adding targets and setting values here would otherwise call SaveDocumentState and
			// write the half-read state back.
			_restoring = true;
			try
			{
				// Ids already in the list are not added again.
				foreach(Guid v_id in v_state.Targets)
				{
					if(!_targets.Contains(v_id))
						AddTarget(v_id);
				}
				foreach(Guid v_id in v_state.Fixed)
					_fixedObjects.Add(v_id);
				foreach(KeyValuePair<Guid, double> v_entry in v_state.Density)
					_densityOverride[v_entry.Key] = v_entry.Value;
				foreach(KeyValuePair<Guid, double> v_entry in v_state.Friction)
					_frictionOverride[v_entry.Key] = v_entry.Value;
				foreach(ExternalLoad v_load in v_state.Loads)
				{
					_loads.Add(v_load);
					// A load restored from the document has no origin yet, so Reset does not move
					// it.
					_loadOrigin.Add(null);
				}
				// Counts on from the restored names, so a new load never repeats a saved name.
				_nextLoadNumber = NextLoadNumber(_loads);

				// A document value outside the range falls back to 0 in Clamp, not to the user
				// setting.
				_savedAccuracy = Clamp(v_state.GetInt(DOC_ACCURACY, _savedAccuracy), 2);
				_savedGround = Clamp(v_state.GetInt(DOC_GROUND, _savedGround), 3);
				_savedBodies = Clamp(v_state.GetInt(DOC_BODIES, _savedBodies), 4);
				_savedPhysics = Clamp(v_state.GetInt(DOC_PHYSICS, _savedPhysics), 4);
				_savedSpeed = Clamp(v_state.GetInt(DOC_SPEED, _savedSpeed), SPEEDS.Length);
				_savedForceNewton = v_state.GetDouble(DOC_FORCE_NEWTON, _savedForceNewton);
				_savedLiveUpdate = v_state.GetBool(DOC_LIVE_UPDATE, _savedLiveUpdate);
				_savedSustained = v_state.GetBool(DOC_SUSTAINED, _savedSustained);
				_savedFastSolve = v_state.GetBool(DOC_FAST_SOLVE, _savedFastSolve);
				_savedShowAnimation = v_state.GetBool(DOC_SHOW_ANIMATION, _savedShowAnimation);
				_savedShowLabels = v_state.GetBool(DOC_SHOW_LABELS, _savedShowLabels);
				_savedShowSupport = v_state.GetBool(DOC_SHOW_SUPPORT, _savedShowSupport);
				_savedShowCenter = v_state.GetBool(DOC_SHOW_CENTER, _savedShowCenter);
				_savedShowForce = v_state.GetBool(DOC_SHOW_FORCE, _savedShowForce);
				_options.PushHeight = v_state.GetDouble(DOC_PUSH_HEIGHT, _options.PushHeight);
				_options.GroundLevel = v_state.GetDouble(DOC_GROUND_LEVEL, _options.GroundLevel);
				_options.MarginalAngle = v_state.GetDouble(DOC_MARGINAL_ANGLE, _options.MarginalAngle);

				_options.Accuracy = _savedAccuracy == 1 ? AccuracyMode.Fast : AccuracyMode.Exact;
				_options.Ground = _savedGround == 1 ? GroundMode.WorldXY : _savedGround == 2 ? GroundMode.FromCPlane : GroundMode.DominantObject;
				_options.Bodies = BodiesFrom(_savedBodies);
			}
			finally
			{
				_restoring = false;
			}
		}

		/// <summary>
		/// Every change of the lists or a control lands here.
		/// </summary>
		private void SaveDocumentState()
		{
			// Nothing is written while reading, after closing, or before the controls exist.
			if(_restoring || IsDisposed || _accuracy == null)
				return;

			// Nothing chosen and nothing written last time: leave the document untouched.
			if(_targets.Count == 0 && _loads.Count == 0 && !BalanceState.Exists(_doc))
				return;

			BalanceState v_state = new BalanceState();
			v_state.Targets.AddRange(_targets);
			// Only overrides of listed objects are written. Entries of removed objects stay in
			// memory but are not saved.
			foreach(Guid v_id in _targets)
			{
				if(_fixedObjects.Contains(v_id))
					v_state.Fixed.Add(v_id);
				double f_value;
				if(_densityOverride.TryGetValue(v_id, out f_value))
					v_state.Density[v_id] = f_value;
				if(_frictionOverride.TryGetValue(v_id, out f_value))
					v_state.Friction[v_id] = f_value;
			}
			foreach(ExternalLoad v_load in _loads)
				v_state.Loads.Add(v_load);

			v_state.Set(DOC_ACCURACY, _accuracy.SelectedIndex);
			v_state.Set(DOC_GROUND, _ground.SelectedIndex);
			v_state.Set(DOC_BODIES, _bodies.SelectedIndex);
			if(_physics != null)
				v_state.Set(DOC_PHYSICS, _physics.SelectedIndex);
			if(_speed != null)
				v_state.Set(DOC_SPEED, _speed.SelectedIndex);
			v_state.Set(DOC_PUSH_HEIGHT, _pushHeight.Value);
			v_state.Set(DOC_GROUND_LEVEL, _groundLevel.Value);
			v_state.Set(DOC_MARGINAL_ANGLE, _marginalAngle.Value);
			v_state.Set(DOC_FORCE_NEWTON, _forceNewton.Value);
			v_state.Set(DOC_LIVE_UPDATE, _liveUpdate.Checked == true);
			v_state.Set(DOC_SUSTAINED, _sustained.Checked == true);
			if(_fastSolve != null)
				v_state.Set(DOC_FAST_SOLVE, _fastSolve.Checked == true);
			if(_showAnimation != null)
				v_state.Set(DOC_SHOW_ANIMATION, _showAnimation.Checked == true);
			if(_showLabels != null)
				v_state.Set(DOC_SHOW_LABELS, _showLabels.Checked == true);
			if(_showSupport != null)
				v_state.Set(DOC_SHOW_SUPPORT, _showSupport.Checked == true);
			if(_showCenter != null)
				v_state.Set(DOC_SHOW_CENTER, _showCenter.Checked == true);
			if(_showForce != null)
				v_state.Set(DOC_SHOW_FORCE, _showForce.Checked == true);

			BalanceState.Write(_doc, v_state);
		}

		#endregion

		private void BuildLayout()
		{
			// Order matters: the user settings first, then the document values, which override
			// them where present.
			LoadSettings();
			// Read before the controls are built, so the controls start with the document's
			// values.
			LoadDocumentState();

			_list = new GridView { ShowHeader = true, AllowMultipleSelection = true };
			// Type first. The grid shows header text, never a tooltip, so a column's name is all the label there is.
			_list.Columns.Add(new GridColumn
			{
				HeaderText = "",
				Width = COL_TYPE,
				Sortable = true,
				DataCell = new ImageViewCell { Binding = Binding.Property<TargetRow, Image>(r => r.TypeIcon) }
			});
			_list.Columns.Add(Column(GL.STR("Column name"), Binding.Property<TargetRow, string>(r => r.Name), NAME_MIN));
			_list.Columns.Add(Column(GL.STR("Column layer"), Binding.Property<TargetRow, string>(r => r.Layer), LAYER_MIN));
			_list.Columns.Add(Column(GL.STR("Column material"), Binding.Property<TargetRow, string>(r => r.Material), COL_MATERIAL));
			_list.Columns.Add(Column(GL.STR("Column mass"), Binding.Property<TargetRow, string>(r => r.Mass), COL_MASS));
			_list.Columns.Add(Column(GL.STR("Column density"), Binding.Property<TargetRow, string>(r => r.Density), COL_VALUE, true));
			_list.Columns.Add(Column(GL.STR("Column friction"), Binding.Property<TargetRow, string>(r => r.Friction), COL_VALUE, true));
			_list.Columns.Add(new GridColumn
			{
				HeaderText = GL.STR("Column fixed"),
				Width = COL_FIXED,
				Editable = true,
				Sortable = true,
				DataCell = new CheckBoxCell { Binding = Binding.Property<TargetRow, bool?>(r => r.Fixed) }
			});
			_list.SizeChanged += (s, e) => AdjustColumnWidths();
			_list.ToolTip = GL.STR("Tip density column");
			_list.SelectionChanged += (s, e) =>
				{
					// Our own row selection while syncing from the viewport must not drive the highlight.
					if(!_syncingSelection)
						UpdateHighlight();
				};
			foreach(GridColumn v_column in _list.Columns)
				_headers.Add(v_column.HeaderText);
			_list.ColumnHeaderClick += (s, e) => OnSortColumn(e.Column);
			// Double-clicking a value lets it be typed directly, instead of opening a query box each time.
			_list.CellDoubleClick += (s, e) => BeginEditOnMac(_list, e);
			_list.ContextMenu = BuildListMenu();

			Button v_addObjects = new Button { Text = GL.STR("Button add objects"), ToolTip = GL.STR("Tip add objects") };
			v_addObjects.Click += (s, e) => OnAdd();
			Button v_removeObjects = new Button { Text = GL.STR("Button remove") };
			v_removeObjects.Click += (s, e) => OnRemove();
			Button v_clearObjects = new Button { Text = GL.STR("Button clear") };
			v_clearObjects.Click += (s, e) => OnClear();

			_accuracy = Drop(new[] { GL.STR("accuracy Exact"), GL.STR("accuracy Fast") }, _savedAccuracy, GL.STR("Tip accuracy"));
			_ground = Drop(new[] { GL.STR("ground Auto"), GL.STR("ground World"), GL.STR("ground CPlane") }, _savedGround, GL.STR("Tip ground"));
			_bodies = Drop(new[] { GL.STR("bodies AllAsOne"), GL.STR("bodies ByTopGroup"), GL.STR("bodies ByProximity"), GL.STR("bodies Separate") }, _savedBodies, GL.STR("Tip bodies"));
			_physics = Drop(new[] { GL.STR("physics Auto"), GL.STR("physics Tipping"), GL.STR("physics Settle"), GL.STR("physics Engine") }, _savedPhysics, GL.STR("Tip physics"));
			_pushHeight = new Eto.Forms.NumericStepper { MinValue = 0, Increment = 10, DecimalPlaces = 2, ToolTip = GL.STR("Tip push height") };
			_pushHeight.Value = _options.PushHeight;
			_pushHeight.ValueChanged += (s, e) => OnOptionChanged();
			_groundLevel = new Eto.Forms.NumericStepper { Increment = 1, DecimalPlaces = 3, ToolTip = GL.STR("Tip ground level") };
			_groundLevel.Value = _options.GroundLevel;
			_groundLevel.ValueChanged += (s, e) => OnOptionChanged();
			_marginalAngle = new Eto.Forms.NumericStepper { MinValue = 0, MaxValue = 90, Increment = 1, DecimalPlaces = 1, ToolTip = GL.STR("Tip marginal angle") };
			_marginalAngle.Value = _options.MarginalAngle;
			_marginalAngle.ValueChanged += (s, e) => OnOptionChanged();
			// Only used when the ground is not found automatically.
			_groundLevel.Enabled = _options.Ground != GroundMode.DominantObject;

			TableLayout v_analysis = new TableLayout { Spacing = new Size(GRIP_HEIGHT, 4) };
			v_analysis.Rows.Add(Pair(GL.STR("Label accuracy"), _accuracy, GL.STR("Label ground"), _ground));
			v_analysis.Rows.Add(Pair(GL.STR("Label bodies"), _bodies, GL.STR("Label ground level"), _groundLevel));
			v_analysis.Rows.Add(Pair(GL.STR("Label push height"), _pushHeight, GL.STR("Label marginal angle"), _marginalAngle));

			_fastSolve = new CheckBox { Text = GL.STR("Fast solve"), Checked = _savedFastSolve, ToolTip = GL.STR("Tip fast solve") };
			_fastSolve.CheckedChanged += (s, e) => SaveSettings();

			StackLayout v_physics = new StackLayout
			{
				Orientation = Orientation.Horizontal,
				Spacing = GRIP_HEIGHT,
				VerticalContentAlignment = VerticalAlignment.Center,
				Items =
				{
					new Label { Text = GL.STR("Label physics"), Width = COL_MATERIAL },
					new StackLayoutItem(_physics, false),
					_fastSolve,
					null
				}
			};
			_physics.Width = PHYSICS_DROP_WIDTH;
			UpdateFastSolveVisible();

			// External loads, one row each.
			_forceList = new GridView { Height = 90, ShowHeader = true, AllowMultipleSelection = true };
			// Editable, so a point or direction can be typed after the pick.
			_forceList.Columns.Add(Column(GL.STR("Column force"), Binding.Property<ForceRow, string>(r => r.Name), 60, true));
			_forceList.Columns.Add(Column(GL.STR("Column point"), Binding.Property<ForceRow, string>(r => r.Point), 140, true));
			_forceList.Columns.Add(Column(GL.STR("Column direction"), Binding.Property<ForceRow, string>(r => r.Direction), 110, true));
			_forceList.Columns.Add(Column(GL.STR("Column newton"), Binding.Property<ForceRow, string>(r => r.Newton), 70, true));
			_forceList.CellEdited += (s, e) => OnForceEdited(e.Row);
			_forceList.CellDoubleClick += (s, e) => BeginEditOnMac(_forceList, e);
			_forceList.SelectionChanged += (s, e) => UpdateForceButtons();
			_forceNewton = new Eto.Forms.NumericStepper { MinValue = 0, Increment = 0.5, DecimalPlaces = 4, ToolTip = GL.STR("Tip force newton") };
			_forceNewton.Value = _savedForceNewton;
			_forceNewton.ValueChanged += (s, e) => SaveSettings();
			Button v_addForce = new Button { Text = GL.STR("Button add") };
			v_addForce.Click += (s, e) => OnAddForce();
			_editForce = new Button { Text = GL.STR("Button edit"), Enabled = false };
			_editForce.Click += (s, e) => OnEditForce();
			_removeForce = new Button { Text = GL.STR("Button remove"), Enabled = false };
			_removeForce.Click += (s, e) => OnRemoveForce();
			Button v_clearForce = new Button { Text = GL.STR("Button clear") };
			v_clearForce.Click += (s, e) => OnClearForces();

			_liveUpdate = new CheckBox { Text = GL.STR("Live update"), Checked = _savedLiveUpdate };
			_liveUpdate.CheckedChanged += (s, e) => SaveSettings();
			_sustained = new CheckBox { Text = GL.STR("Sustained load"), Checked = _savedSustained };
			_sustained.CheckedChanged += (s, e) =>
				{
					SaveSettings();
					// The verdict line, highlight and report follow the load, not just the motion, so they refresh at once.
					Refresh();
				};
			// Scales the animation rate, without touching the rigid body simulation or the world.
			_speed = new DropDown { ToolTip = GL.STR("Tip speed") };
			foreach(double f_step in SPEEDS)
				_speed.Items.Add(f_step.ToString("0.##") + "x");
			_speed.SelectedIndex = _savedSpeed;
			_speed.SelectedIndexChanged += (s, e) => SaveSettings();
			// Off goes straight to the final pose. The run is solved the same either way, and stays undoable.
			_showAnimation = new CheckBox { Text = GL.STR("Show animation"), Checked = _savedShowAnimation };

			// Display toggles for the overlay. Each checkbox toggles one element.
			_showLabels = Toggle(GL.STR("Show labels"), GL.STR("Tip show labels"), _savedShowLabels);
			_showSupport = Toggle(GL.STR("Show support"), GL.STR("Tip show support"), _savedShowSupport);
			_showCenter = Toggle(GL.STR("Show center"), GL.STR("Tip show center"), _savedShowCenter);
			_showForce = Toggle(GL.STR("Show force"), GL.STR("Tip show force"), _savedShowForce);
			_sequenceButton = new Button { Text = GL.STR("Button sequence"), ToolTip = GL.STR("Tip sequence") };
			_sequenceButton.Click += (s, e) => OnExportSequence();
			ApplyDisplayToggles();

			_showAnimation.CheckedChanged += (s, e) => SaveSettings();
			TableLayout v_animation = new TableLayout { Spacing = new Size(GRIP_HEIGHT, 4) };
			v_animation.Rows.Add(Pair(GL.STR("Label speed"), _speed, null, null));

			_analyze = new Button { Text = GL.STR("Button analyze"), ToolTip = GL.STR("Tip analyze") };
			_analyze.Click += (s, e) => Refresh();
			_simulate = new Button { Text = GL.STR("Button simulate"), ToolTip = GL.STR("Tip simulate") };
			_simulate.Click += (s, e) =>
				{
					// While a solve, export or animation runs, the button becomes its interrupt.
					if(_solving)
					{
						_stopSolve = true;
						return;
					}
					if(_exporting)
					{
						_stopExport = true;
						return;
					}
					if(_animator != null)
						StopAnimation();
					else
						OnSimulate();
				};
			_reset = new Button { Text = GL.STR("Button reset"), ToolTip = GL.STR("Tip reset") };
			_reset.Click += (s, e) => OnReset();
			Button v_close = new Button { Text = GL.STR("Button close") };
			v_close.Click += (s, e) => Close();

			_summary = new Label { Text = GL.STR("Nothing to analyze") };
			_report = new TextArea { ReadOnly = true, Wrap = true, Visible = false };

			MiniButton v_listFriction = new MiniButton(GL.STR("Column friction"), GL.STR("Tip friction table"));
			v_listFriction.Click += (s, e) => OnEditFrictionTable();
			StackLayout v_listPane = new StackLayout
			{
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Spacing = 6,
				Items =
				{
					new StackLayoutItem(new StackLayout
					{
						Orientation = Orientation.Horizontal,
						Spacing = GRIP_HEIGHT,
						VerticalContentAlignment = VerticalAlignment.Center,
						Items =
						{
							new Label { Text = GL.STR("Section objects"), Font = Bold() },
							new StackLayoutItem(null, true),
							new Label { Text = ListLegend(), Font = Small(), VerticalAlignment = VerticalAlignment.Center },
							v_listFriction
						}
					}, false),
					new StackLayoutItem(_list, true),
					new StackLayoutItem(BuildListGrip(), false),
					new StackLayoutItem(FlexRow(0, v_addObjects, v_removeObjects, v_clearObjects), false),
					new StackLayoutItem(new Panel { Height = 8 }, false)
				}
			};

			StackLayout v_optionsPane = new StackLayout
			{
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Spacing = 6,
				Items =
				{
					new StackLayoutItem(new Label { Text = GL.STR("Section options"), Font = Bold() }, false),
					new StackLayoutItem(v_analysis, false),
					new StackLayoutItem(v_physics, false),

					new StackLayoutItem(new Label { Text = GL.STR("Section force"), Font = Bold() }, false),
					new StackLayoutItem(_forceList, false),
					new StackLayoutItem(FlexRow(2, new Label { Text = GL.STR("Label force newton"), VerticalAlignment = VerticalAlignment.Center }, _forceNewton, v_addForce, _editForce, _removeForce, v_clearForce), false),

					new StackLayoutItem(new Label { Text = GL.STR("Section animation"), Font = Bold() }, false),
					new StackLayoutItem(_showAnimation, false),
					new StackLayoutItem(new StackLayout
					{
						Orientation = Orientation.Horizontal,
						Spacing = 6,
						VerticalContentAlignment = VerticalAlignment.Center,
						// Last, so the export button sits at the right edge.
						Items = { _showLabels, _showSupport, _showCenter, _showForce, new StackLayoutItem(null, true), _sequenceButton }
					}, false),
					new StackLayoutItem(v_animation, false),

					new StackLayoutItem(new Label { Text = GL.STR("Section result"), Font = Bold() }, false),
					new StackLayoutItem(_summary, false),
					new StackLayoutItem(_report, true),
					new StackLayoutItem(_liveUpdate, false),
					new StackLayoutItem(_sustained, false),
					new StackLayoutItem(FlexRow(0, _analyze, _simulate, _reset, v_close), false)
				}
			};

			_splitter = new Splitter
			{
				Orientation = Orientation.Vertical,
				FixedPanel = SplitterFixedPanel.Panel1,
				Panel1 = v_listPane,
				Panel2 = v_optionsPane,
				// The list always keeps room to read.
				Panel1MinimumSize = LIST_MIN_HEIGHT,
				Panel2MinimumSize = 200,
				Position = _savedListHeight,
				SplitterWidth = 1   // the grip below stands in for it
			};
			_splitter.PositionChanged += (s, e) => SaveSettings();
			Content = _splitter;
		}

		private static GridColumn Column(string s_header, IIndirectBinding<string> p_binding, int n_width, bool b_editable = false)
		{
			GridColumn v_column = new GridColumn
			{
				HeaderText = s_header,
				DataCell = new TextBoxCell { Binding = p_binding },
				Width = n_width,
				Editable = b_editable,
				Sortable = true
			};
			return v_column;
		}

		/// <summary>The Fast checkbox only applies where the engine can run: Auto and Engine physics.</summary>
		private void UpdateFastSolveVisible()
		{
			if(_fastSolve == null || _physics == null)
				return;
			int n_index = _physics.SelectedIndex;
			// Index 0 is Auto and 3 is Engine, the two modes in which the engine can run.
			_fastSolve.Visible = n_index == 0 || n_index == 3;
		}

		private DropDown Drop(string[] v_items, int n_selected, string s_tooltip)
		{
			DropDown v_drop = new DropDown { ToolTip = s_tooltip };
			foreach(string s_item in v_items)
				v_drop.Items.Add(s_item);
			v_drop.SelectedIndex = n_selected;
			v_drop.SelectedIndexChanged += (s, e) => OnOptionChanged();
			return v_drop;
		}

		/// <summary>Two label and control pairs on one row.</summary>
		private static TableRow Pair(string s_labelA, Control p_a, string s_labelB, Control p_b)
		{
			return new TableRow(
				new TableCell { Control = new Label { Text = s_labelA ?? "", Width = COL_MATERIAL }, ScaleWidth = false },
				new TableCell(p_a ?? new Panel(), true),
				new TableCell { Control = new Label { Text = s_labelB ?? "", Width = COL_MATERIAL }, ScaleWidth = false },
				new TableCell(p_b ?? new Panel(), true));
		}

		private static Font Bold()
		{
			return new Font(SystemFont.Bold);
		}

		/// <summary>One point under the default font, for the list's legend.</summary>
		private static Font Small()
		{
			Font v_base = SystemFonts.Default();
			// One point smaller than the default font, but at least 7.
			return new Font(v_base.Family, Math.Max(v_base.Size - 1, 7), FontStyle.None);
		}

		// Object list column widths.
		private const int COL_TYPE = 28;
		private const int COL_MATERIAL = 74;
		private const int COL_MASS = 66;
		private const int COL_VALUE = 58;
		private const int COL_FIXED = 44;
		private const int NAME_MIN = 72;
		private const int LAYER_MIN = 56;
		private const int LIST_CHROME = 26;
		private const int SECTION_GAP = 8;

		// Legend marks in the density and friction columns.
		private const string MARK_DEFAULT = "*";
		private const string MARK_EDITED = "†";
		private const string MARK_INHERITED = "‡";

		/// <summary>Splits the width the fixed columns leave between the name and layer columns, which keep their minimums when it is too small.</summary>
		private void AdjustColumnWidths()
		{
			// The name and layer columns are addressed by index 1 and 2, so all eight columns must
			// exist.
			if(_list == null || _list.Columns.Count < 8)
				return;
			int n_list = _list.Width;
			if(n_list <= 0)
				return;
			// The fixed columns take 28+74+66+58·2+44 plus 26 for borders and the scrollbar, 354
			// in all.
			int n_fixed = COL_TYPE + COL_MATERIAL + COL_MASS + COL_VALUE * 2 + COL_FIXED + LIST_CHROME;
			int n_flexible = n_list - n_fixed;
			int n_name = NAME_MIN;
			int n_layer = LAYER_MIN;
			if(n_flexible > NAME_MIN + LAYER_MIN)
			{
				// For example, a list 500 wide leaves 146. That is more than 72+56, so the name
				// gets 88 and the layer 58. At 450 the remaining 96 is too small, and both stay at
				// their minimums.
				n_name = (int)Math.Round(n_flexible * 0.6);
				n_layer = n_flexible - n_name;
			}
			// Set only on a real change, since a new width can raise SizeChanged again.
			if(_list.Columns[1].Width != n_name)
				_list.Columns[1].Width = n_name;
			if(_list.Columns[2].Width != n_layer)
				_list.Columns[2].Width = n_layer;
		}

		/// <summary>The legend for the marks in the density and friction columns.</summary>
		private static string ListLegend()
		{
			return "* " + GL.STR("density default") + "   † " + GL.STR("value overridden") + "   ‡ " + GL.STR("density inherited");
		}

		/// <summary>Trailing legend marks removed before a typed density or friction value is parsed, so a clipboard copy commits.</summary>
		private static string StripMarks(string s_text)
		{
			// Cuts legend marks and spaces only from the end. For example, "1.05*†" becomes
			// "1.05".
			return s_text == null ? "" : s_text.TrimEnd('*', '†', '‡', ' ');
		}

		/// <summary>Edits the density and friction of whole material groups, since open objects can be typed one by one.</summary>
		private void OnEditFrictionTable()
		{
			FrictionTableDialog v_dialog = new FrictionTableDialog();
			if(!v_dialog.ShowModal(this))
				return;
			_massCache.Clear();
			Refresh();
		}

		/// <summary>Controls from n_fixed on stretch, and the buttons among them get a minimum size.</summary>
		private static TableLayout FlexRow(int n_fixed, params Control[] v_controls)
		{
			TableRow v_row = new TableRow();
			for(int n_index = 0; n_index < v_controls.Length; n_index++)
			{
				bool b_scale = n_index >= n_fixed;
				if(b_scale && v_controls[n_index] is Button v_button)
					v_button.MinimumSize = new Size(40, 24);
				v_row.Cells.Add(new TableCell(v_controls[n_index], b_scale));
			}
			return new TableLayout { Spacing = new Size(6, 0), Rows = { v_row } };
		}

		private static StackLayout Row(params Control[] v_controls)
		{
			StackLayout v_row = new StackLayout
			{
				Orientation = Orientation.Horizontal,
				Spacing = 6,
				VerticalContentAlignment = VerticalAlignment.Center
			};
			foreach(Control v_control in v_controls)
				v_row.Items.Add(v_control);
			// A trailing expander keeps everything left, instead of centered.
			v_row.Items.Add(new StackLayoutItem(null, true));
			return v_row;
		}
		#endregion

		#region Object list

		/// <summary>Adds an object with no applied motion and no saved original yet.</summary>
		internal void AddTarget(Guid p_id)
		{
			_targets.Add(p_id);
			_applied.Add(Transform.Identity);
			_origin.Add(null);
		}

		/// <summary>Shown at once while the reopened dialog waits for the document thread.</summary>
		public void ShowBusyState()
		{
			if(_summary != null)
				_summary.Text = GL.STR("Analyzing");
			if(_report != null)
				_report.Text = "";
		}

		private void OnAdd()
		{
			// Working from the current selection avoids a modal pick.
			List<RhinoObject> v_picked = SelectedInViewport();
			// Falls back to a pick when nothing is selected. Null means the pick was cancelled, so nothing changes.
			if(v_picked.Count == 0)
				v_picked = PickObjects(GL.STR("Select objects to add"));
			if(v_picked == null)
				return;

			foreach(RhinoObject v_object in v_picked)
			{
				// An id already in the list is not added again.
				if(!_targets.Contains(v_object.Id))
					AddTarget(v_object.Id);
			}
			Refresh();
		}

		private void OnRemove()
		{
			// The selection in the viewport wins, so removal matches what is highlighted.
			// The grid selection is the fallback when nothing is selected there.
			List<Guid> v_ids = new List<Guid>();
			foreach(RhinoObject v_object in SelectedInViewport())
				v_ids.Add(v_object.Id);
			// The grid selection is used only when nothing is selected in the viewport.
			if(v_ids.Count == 0)
				v_ids.AddRange(SelectedTargets());

			foreach(Guid v_id in v_ids)
			{
				int n_index = _targets.IndexOf(v_id);
				if(n_index >= 0)
				{
					// The three lists share one index, so they are shortened together.
					_targets.RemoveAt(n_index);
					_applied.RemoveAt(n_index);
					_origin.RemoveAt(n_index);
				}
			}
			Refresh();
		}

		private void OnClear()
		{
			_targets.Clear();
			_applied.Clear();
			_origin.Clear();
			Refresh();
		}

		/// <summary>
		/// The objects selected in the document, without lights and grips.
		/// </summary>
		private List<RhinoObject> SelectedInViewport()
		{
			List<RhinoObject> v_objects = new List<RhinoObject>();
			foreach(RhinoObject v_object in _doc.Objects.GetSelectedObjects(includeLights: false, includeGrips: false))
			{
				if(v_object != null)
					v_objects.Add(v_object);
			}
			return v_objects;
		}

		/// <summary>
		/// Returns null when the pick was cancelled, so the caller can tell it apart from an empty selection.
		/// The dialog is disabled while the pick runs.
		/// </summary>
		private List<RhinoObject> PickObjects(string s_prompt)
		{
			// Disabled during the pick, so no button of the dialog runs into the open Rhino query.
			Enabled = false;
			try
			{
				GetObject v_go = new GetObject();
				v_go.SetCommandPrompt(s_prompt);
				v_go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.InstanceReference | ObjectType.SubD | ObjectType.Extrusion;
				v_go.SubObjectSelect = false;
				v_go.GroupSelect = true;
				// At least one object, with no upper limit.
				v_go.GetMultiple(1, 0);
				if(v_go.CommandResult() != Rhino.Commands.Result.Success)
					return null;

				List<RhinoObject> v_objects = new List<RhinoObject>();
				foreach(ObjRef v_ref in v_go.Objects())
				{
					RhinoObject v_object = v_ref.Object();
					if(v_object != null)
						v_objects.Add(v_object);
				}
				return v_objects;
			}
			finally
			{
				Enabled = true;
				// Runs in finally, so the dialog is back in front even after a cancel or an error.
				BringToFront();
			}
		}

		private List<RhinoObject> LiveTargets()
		{
			List<RhinoObject> v_objects = new List<RhinoObject>();
			foreach(Guid v_id in _targets)
			{
				RhinoObject v_object = _doc.Objects.FindId(v_id);
				if(v_object != null)
					v_objects.Add(v_object);
			}
			return v_objects;
		}

		/// <summary>Marked objects get their edges drawn brighter by the conduit.</summary>
		private void UpdateHighlight()
		{
			_conduit.Highlight.Clear();
			foreach(Guid v_id in SelectedTargets())
			{
				GeometryBase v_geometry = _doc.Objects.FindId(v_id)?.Geometry;
				if(v_geometry == null)
					continue;
				// Breps and extrusions show their edges, anything else its bounding box.
				Brep v_brep = v_geometry as Brep ?? (v_geometry as Extrusion)?.ToBrep();
				if(v_brep != null)
				{
					foreach(Curve v_edge in v_brep.DuplicateEdgeCurves())
						_conduit.Highlight.Add(v_edge);
				}
				else
				{
					BoundingBox v_box = v_geometry.GetBoundingBox(true);
					if(v_box.IsValid)
					{
						foreach(Line v_line in v_box.GetEdges())
							_conduit.Highlight.Add(new LineCurve(v_line));
					}
				}
			}
			_doc.Views.Redraw();
		}

		private void OnOptionChanged()
		{
			// A changed setting makes the last engine result stale.
			_engineResult = false;
			if(!_busy) EnableActions(true);

			AccuracyMode v_accuracy = _accuracy.SelectedIndex == 1 ? AccuracyMode.Fast : AccuracyMode.Exact;
			// Fast and Exact reduce and weld differently, so meshes cached under the other mode are dropped.
			if(v_accuracy != _options.Accuracy)
				_massCache.Clear();
			_options.Accuracy = v_accuracy;
			_options.Ground = _ground.SelectedIndex == 1 ? GroundMode.WorldXY : _ground.SelectedIndex == 2 ? GroundMode.FromCPlane : GroundMode.DominantObject;
			_options.Bodies = BodiesFrom(_bodies.SelectedIndex);
			_options.PushHeight = _pushHeight.Value;
			_options.GroundLevel = _groundLevel.Value;
			_options.MarginalAngle = _marginalAngle.Value;
			// The ground level field only applies with a fixed ground, not with Auto.
			_groundLevel.Enabled = _options.Ground != GroundMode.DominantObject;
			UpdateFastSolveVisible();
			SaveSettings();
			Refresh();
		}
		#endregion

		#region External load

		private bool PickPointAndDirection(out Point3d p_point, out Vector3d p_direction)
		{
			p_point = Point3d.Unset;
			p_direction = Vector3d.Unset;

			Enabled = false;
			try
			{
				GetPoint v_point = new GetPoint();
				v_point.SetCommandPrompt(GL.STR("Pick the force application point"));
				if(v_point.Get() != GetResult.Point)
					return false;
				p_point = v_point.Point();

				GetPoint v_direction = new GetPoint();
				v_direction.SetCommandPrompt(GL.STR("Pick the force direction"));
				// Base and line are drawn from the first point, so the pick reads as a direction and not a target.
				v_direction.SetBasePoint(p_point, true);
				v_direction.DrawLineFromPoint(p_point, true);
				if(v_direction.Get() != GetResult.Point)
					return false;
				p_direction = v_direction.Point() - p_point;
				// A direction point equal to the application point gives a zero vector, and the
				// pick counts as cancelled.
				return p_direction.Unitize();
			}
			finally
			{
				Enabled = true;
				BringToFront();
			}
		}

		private void OnAddForce()
		{
			Point3d v_point;
			Vector3d v_direction;
			// A cancelled pick adds no load and uses no number.
			if(!PickPointAndDirection(out v_point, out v_direction))
				return;
			// The number is taken first and then incremented, so each new load gets the next free
			// number.
			_loads.Add(new ExternalLoad { Point = v_point, Direction = v_direction, Newton = _forceNewton.Value, Name = "F" + _nextLoadNumber++ });
			_loadOrigin.Add(null);
			_engineResult = false;
			Refresh();
		}

		/// <summary>A typed point becomes the load's new place, so Reset no longer moves it back.</summary>
		private void OnForceEdited(int n_row)
		{
			if(n_row >= 0 && n_row < _loadOrigin.Count)
				_loadOrigin[n_row] = null;
			Refresh();
		}

		/// <summary>Edit works on a single row only, Remove on any number of rows.</summary>
		private void UpdateForceButtons()
		{
			int n_selected = 0;
			foreach(int n_row in _forceList.SelectedRows)
			{
				if(n_row >= 0 && n_row < _loads.Count)
					n_selected++;
			}
			if(_editForce != null) _editForce.Enabled = n_selected == 1;
			if(_removeForce != null) _removeForce.Enabled = n_selected > 0;
		}

		private void OnEditForce()
		{
			int n_row = -1;
			foreach(int n_sel in _forceList.SelectedRows)
			{
				// More than one selected row ends the method without editing anything.
				if(n_row >= 0)
					return;
				n_row = n_sel;
			}
			if(n_row < 0 || n_row >= _loads.Count)
				return;

			Point3d v_point;
			Vector3d v_direction;
			if(!PickPointAndDirection(out v_point, out v_direction))
				return;
			_loads[n_row].Point = v_point;
			_loads[n_row].Direction = v_direction;
			// A new pick is the place to measure from now, so the next reset restores this rather than the first one.
			if(n_row < _loadOrigin.Count)
				_loadOrigin[n_row] = null;
			_engineResult = false;
			Refresh();
		}

		/// <summary>Highest index first, so an earlier removal never shifts a later one.</summary>
		private void OnRemoveForce()
		{
			List<int> v_rows = new List<int>();
			foreach(int n_row in _forceList.SelectedRows)
				v_rows.Add(n_row);
			v_rows.Sort();
			// Removes from the highest index down, so the lower indices stay valid. For example,
			// rows 1 and 3 are removed as 3 first, then 1.
			for(int n_index = v_rows.Count - 1; n_index >= 0; n_index--)
			{
				if(v_rows[n_index] >= 0 && v_rows[n_index] < _loads.Count)
				{
					_loads.RemoveAt(v_rows[n_index]);
					// The origin list can be shorter than the load list, so its index is checked
					// separately.
					if(v_rows[n_index] < _loadOrigin.Count)
						_loadOrigin.RemoveAt(v_rows[n_index]);
				}
			}
			Refresh();
		}

		private void OnClearForces()
		{
			_loads.Clear();
			_loadOrigin.Clear();
			_engineResult = false;
			Refresh();
		}
		#endregion

		#region Analysis and motion

		public void Refresh()
		{
			// A rebuild mid-run would compare the simulated bodies against the rest pose again.
			if(_animator != null) { StopAnimation(); return; }
			// A refresh during a run is dropped. The run ends with EnableActions(true), and its
			// callers refresh afterwards.
			if(_busy) return;   // While _busy, EnableActions(true) comes at the end.

			List<RhinoObject> v_targets = LiveTargets();
			// Cleared before the analysis, so a failure or an empty list leaves no stale overlay.
			_conduit.Bodies.Clear();
			_conduit.ForceArrows.Clear();
			_conduit.HasForce = false;
			_conduit.HasForceEdge = false;
			_conduit.HasResultant = false;
			_conduit.ForceLabel = "";
			_loadVerdict = null;

			_busy = true;
			EnableActions(false);
			// Shown while the analysis runs.
			if(v_targets.Count > 0)
				_summary.Text = GL.STR("Analyzing");
			try
			{
				// No live targets means no result, and the summary shows that there is nothing to
				// analyze.
				_result = v_targets.Count == 0
					 ? null
					 : BalanceAnalyzer.Run(_doc, v_targets, _options, _massCache, OnProgress);
			}
			finally
			{
				// Even a throwing analysis must not leave the meter behind.
				StatusBar.HideProgressMeter();
				StatusBar.ClearMessagePane();
				_busy = false;
				EnableActions(true);
			}
			UpdateLists();

			UpdateHighlight();
			// Records the stamps after the analysis, so the idle watch does not take the analyzed
			// state as a change.
			RecordStamps();
			SaveDocumentState();

			if(_result == null)
			{
				_summary.Text = GL.STR("Nothing to analyze");
				ShowReport("");
				_doc.Views.Redraw();
				return;
			}
			// Invalid objects halt the rest of the display. No bodies and no load are evaluated.
			if(_result.HasInvalid)
			{
				_summary.Text = GL.STR("Invalid objects selected", _result.InvalidObjectIds.Count);
				// Invalid objects stop the analysis, so only the warnings are reported.
				StringBuilder v_invalid = new StringBuilder();
				AppendWarnings(v_invalid, _result.Warnings);
				ShowReport(v_invalid.ToString());
				_doc.Views.Redraw();
				return;
			}

			// Each body is drawn against the ground it was analyzed on.
			foreach(BodyResult v_entry in _result.Bodies)
				_conduit.Bodies.Add(BuildDisplay(v_entry));
			// Needs the bodies above, because the loads are assigned by their distance to the
			// analyzed bodies.
			_force = EvaluateForce();

			// EvaluateForce sets _loadVerdict, so this choice has to come after it.
			_summary.Text = _loadVerdict == null
				 ? GL.STR("Summary line", _result.Bodies.Count, VerdictOverall(), _result.ElapsedMilliseconds.ToString("F1"))
				 : GL.STR("Summary with load", _result.Bodies.Count, VerdictOverall(), _loadVerdict, _result.ElapsedMilliseconds.ToString("F1"));
			BuildReport();
			_doc.Views.Redraw();
		}

		private void BuildReport()
		{
			// With no result, the report keeps what it shows.
			if(_result == null || _result.IsEmpty)
				return;

			StringBuilder v_text = new StringBuilder();
			foreach(BodyResult v_entry in _result.Bodies)
				AppendBodyCompact(v_text, v_entry, _result.Bodies.Count > 1);

			AppendForceText(v_text, _force);

			List<string> v_warnings = new List<string>(_result.Warnings);
			if(_force != null)
				v_warnings.AddRange(_force.Warnings);
			foreach(BodyResult v_entry in _result.Bodies)
			{
				v_warnings.AddRange(v_entry.Contact.Warnings);
				v_warnings.AddRange(v_entry.Stability.Warnings);
			}
			foreach(BodyResult v_entry in _result.Bodies)
			{
				// A single zero-friction body is enough for the warning, and it is shown only
				// once.
				if(v_entry.Friction <= 0.0)
				{
					v_warnings.Add(GL.STR("Zero friction"));
					break;
				}
			}
			// The same warning from several bodies is shown once.
			AppendWarnings(v_text, v_warnings);

			// The motion summary stays across rebuilds.
			if(!string.IsNullOrEmpty(_motionCompact))
				v_text.AppendLine().Append(_motionCompact);

			ShowReport(v_text.ToString());
		}

		/// <summary>The report is hidden while it is empty.</summary>
		private void ShowReport(string s_text)
		{
			if(_report == null)
				return;
			_report.Text = s_text ?? "";
			_report.Visible = !string.IsNullOrWhiteSpace(_report.Text);
		}

		/// <summary>Worst verdict wins, so one stable body does not hide a tipping one.</summary>
		private string VerdictOverall()
		{
			bool b_unstable = false;
			bool b_marginal = false;
			bool b_rolling = false;
			foreach(BodyResult v_entry in _result.Bodies)
			{
				if(v_entry.Stability.Verdict == StabilityVerdict.Unstable)
					b_unstable = true;
				else if(v_entry.Stability.Verdict == StabilityVerdict.Rolling)
					b_rolling = true;
				else if(v_entry.Stability.Verdict == StabilityVerdict.Marginal)
					b_marginal = true;
			}
			if(b_unstable)
				return GL.STR("UNSTABLE");
			if(b_rolling)
				return GL.STR("ROLLING");
			return b_marginal ? GL.STR("MARGINAL") : GL.STR("STABLE");
		}

		private void AppendBodyCompact(StringBuilder p_text, BodyResult p_entry, bool b_label)
		{
			StabilityResult v_stability = p_entry.Stability;
			Hull2d v_hull = p_entry.Contact.Hull;
			if(b_label)
				p_text.AppendLine(GL.STR("Form body line", VerdictText(v_stability.Verdict), p_entry.Body.Mass.ToString("F1")));
			if(v_stability.Verdict == StabilityVerdict.Supported)
				p_text.AppendLine(GL.STR("Compact supported"));
			else if(v_stability.Verdict == StabilityVerdict.Rolling)
				// Margin and critical angle measure tipping, and rolling bodies measure neither.
				p_text.AppendLine(GL.STR("Compact rolling", v_hull.Area.ToString("F0"), HullText(v_hull.Kind)));
			else
				p_text.AppendLine(GL.STR("Compact body",
					double.IsNaN(v_stability.TippingAngleDegrees) ? "-" : v_stability.TippingAngleDegrees.ToString("F1"),
					v_stability.Margin.ToString("F2"), v_hull.Area.ToString("F0"), HullText(v_hull.Kind)));
		}

		private ExternalForceResult EvaluateForce()
		{
			// The loads are evaluated on the body nearest to the first one.
			List<ExternalLoad> v_active = ActiveLoads();
			// No active load or no body means no evaluation. Callers treat null as having no load.
			if(v_active.Count == 0 || _result == null || _result.Bodies.Count == 0)
				return null;
			// Every active load is evaluated on the body nearest to the first load's point. Loads
			// nearer to other bodies are evaluated on that same body.
			BodyResult v_nearest = NearestBody(v_active[0].Point);
			if(v_nearest == null)
				return null;

			ExternalForceResult v_force = ExternalForceEvaluator.Evaluate(
				 v_nearest.Body, v_nearest.Contact, v_nearest.Stability, BalanceAnalyzer.StabilityOptionsFor(_options), v_active);

			double f_length = ArrowLength(v_nearest);
			foreach(ExternalLoad v_load in v_active)
			{
				Vector3d v_along = v_load.Direction;
				v_along.Unitize();
				_conduit.ForceArrows.Add(new Line(v_load.Point, v_load.Point + v_along * f_length));
			}

			// The first failure mode is shown in brackets after UNSTABLE.
			_loadVerdict = v_force.FailsUnderLoad ? GL.STR("UNSTABLE") + " (" + ModeText(v_force.FirstMode) + ")" : GL.STR("STABLE");
			_conduit.HasForce = true;
			_conduit.ForceFails = v_force.FailsUnderLoad;
			// A solved pose should drop its verdict, since the engine already did what the load tests.
			if(_engineResult)
			{
				// A solved pose has no failure edge or verdict label.
				_conduit.ForceLabel = "";
				_loadVerdict = null;
				return v_force;
			}
			_conduit.ForceLabel = (v_force.FailsUnderLoad ? GL.STR("HOLD fails") : GL.STR("HOLD holds")) + "  x" + Factor(v_force.SafetyFactor);
			// An empty tipping edge means the load does not turn the body, and a zero-length line draws a dot somewhere arbitrary.
			if(v_force.TippingEdge != null && v_force.TippingEdge.Start.DistanceTo(v_force.TippingEdge.End) > 0)
			{
				_conduit.ForceEdge = new Line(v_force.TippingEdge.Start, v_force.TippingEdge.End);
				_conduit.HasForceEdge = true;
			}
			_conduit.ResultantPoint = v_force.ResultantPoint;
			_conduit.HasResultant = v_force.HasResultantPoint;
			_conduit.ResultantHolds = v_force.ResultantInsideHull;
			return v_force;
		}

		private void AppendForceText(StringBuilder p_text, ExternalForceResult p_force)
		{
			if(p_force == null)
				return;
			string s_verdict = (p_force.FailsUnderLoad ? GL.STR("HOLD fails") + " (" + ModeText(p_force.FirstMode) + ")" : GL.STR("HOLD holds")) +
				 " x" + Factor(p_force.SafetyFactor);
			p_text.AppendLine(GL.STR("Compact load", ActiveLoads().Count, p_force.TotalForce.Length.ToString("F2"), s_verdict));
			p_text.AppendLine(GL.STR("Force factors", Factor(p_force.TippingFactor), Factor(p_force.SlidingFactor), Factor(p_force.LiftingFactor)));
		}

		/// <summary>A switched-off row is kept in the table, so it can be switched back on without retyping.</summary>
		private List<ExternalLoad> ActiveLoads()
		{
			List<ExternalLoad> v_loads = new List<ExternalLoad>();
			foreach(ExternalLoad v_load in _loads)
			{
				if(v_load.IsActive)
					v_loads.Add(v_load);
			}
			return v_loads;
		}

		/// <summary>Separate bodies have no contact in common, so a load belongs to the one its point is closest to.</summary>
		private BodyResult NearestBody(Point3d p_point)
		{
			BodyResult v_nearest = null;
			double f_best = double.PositiveInfinity;
			foreach(BodyResult v_entry in _result.Bodies)
			{
				BoundingBox v_box = BodyBox(v_entry);
				// Bodies without valid geometry are skipped. When all are skipped, the result is
				// null.
				if(!v_box.IsValid)
					continue;
				// The distance to the bounding box, not to the surface. A point inside a box
				// counts as 0 from that body.
				double f_distance = v_box.ClosestPoint(p_point).DistanceTo(p_point);
				if(f_distance < f_best)
				{
					f_best = f_distance;
					v_nearest = v_entry;
				}
			}
			return v_nearest;
		}

		private static BoundingBox BodyBox(BodyResult p_entry)
		{
			BoundingBox v_box = BoundingBox.Empty;
			foreach(RhinoObject v_object in p_entry.Objects)
			{
				if(v_object?.Geometry != null)
					v_box.Union(v_object.Geometry.GetBoundingBox(true));
			}
			return v_box;
		}

		/// <summary>A quarter of the diagonal, with a floor, so a small build is still readable.</summary>
		private static double ArrowLength(BodyResult p_entry)
		{
			BoundingBox v_box = BodyBox(p_entry);
			// A quarter of the diagonal, but never under 1. For example, a diagonal of 20 gives 5,
			// and a diagonal of 2 gives 1.
			return v_box.IsValid ? Math.Max(v_box.Diagonal.Length * 0.25, 1.0) : 1.0;
		}

		#region Object list display

		private void UpdateLists()
		{
			List<TargetRow> v_rows = new List<TargetRow>();
			foreach(Guid v_id in _targets)
			{
				RhinoObject v_object = _doc.Objects.FindId(v_id);
				string s_name = v_object != null ? (v_object.Attributes.Name ?? "") : GL.STR("Missing object");
				// A missing object shows "-" as its layer.
				string s_layer = v_object == null ? "-" : _doc.Layers[v_object.Attributes.LayerIndex].Name;
				v_rows.Add(new TargetRow(this, v_id,
					 ObjectTypeIcon.KindOf(v_object), s_name, s_layer,
					 MaterialOf(v_id, v_object), MassOf(v_id),
					 DensityOf(v_id), FrictionOf(v_id), _fixedObjects.Contains(v_id)));
			}
			// Sorting and the rebuild both reorder rows, so the selection is carried over by id.
			List<Guid> v_selected = SelectedTargets();
			Sort(v_rows);
			_rows = v_rows;
			_list.DataStore = v_rows;
			RestoreSelection(v_selected);

			List<ForceRow> v_force = new List<ForceRow>();
			for(int n_index = 0; n_index < _loads.Count; n_index++)
				v_force.Add(new ForceRow(_loads[n_index], n_index));
			_forceList.DataStore = v_force;
			UpdateForceButtons();
		}

		private List<Guid> SelectedTargets()
		{
			List<Guid> v_ids = new List<Guid>();
			foreach(int n_index in _list.SelectedRows)
			{
				if(n_index >= 0 && n_index < _rows.Count)
					v_ids.Add(_rows[n_index].Id);
			}
			return v_ids;
		}

		#endregion

		/// <summary>Drag handle under the object list. A thin splitter line does not read as a resizable edge.</summary>
		private Control BuildListGrip()
		{
			_listGrip = new Drawable
			{
				Height = GRIP_HEIGHT,
				Cursor = Cursors.HorizontalSplit,
				ToolTip = GL.STR("Tip list grip")
			};
			// Self-drawn, so it reads the same in light and dark skins.
			_listGrip.Paint += (s, e) => PaintListGrip(e);
			// A timer polls the real mouse state while the button is down, so the drag keeps going when the pointer leaves the grip.
			_listGrip.MouseDown += (s, e) => BeginGripDrag(e);
			_listGrip.MouseEnter += (s, e) => { _gripHot = true; _listGrip.Invalidate(); };
			// Releasing over another window fires MouseLeave too, so hover state must not double as drag state.
			_listGrip.MouseLeave += (s, e) => { _gripHot = false; _listGrip.Invalidate(); };
			return _listGrip;
		}

		private void PaintListGrip(PaintEventArgs p_args)
		{
			Size v_size = _listGrip.Size;
			if(v_size.Width <= 0)
				return;
			// A short line centered in the grip, brighter while hovered.
			float f_y = (float)System.Math.Round(v_size.Height * 0.5f) - 1f;
			float f_left = (v_size.Width - GRIP_WIDTH) * 0.5f;
			Color v_line = new Color(SystemColors.ControlText, _gripHot ? 0.85f : 0.5f);
			p_args.Graphics.DrawLine(v_line, f_left, f_y, f_left + GRIP_WIDTH, f_y);
		}

		private void BeginGripDrag(MouseEventArgs p_args)
		{
			if(_splitter == null || p_args.Buttons != MouseButtons.Primary)
				return;
			_gripStartY = Mouse.Position.Y;
			_gripStartPosition = _splitter.Position;
			if(_gripTimer == null)
			{
				// About 60 polls a second while the button is down.
				_gripTimer = new UITimer { Interval = 0.016 };
				_gripTimer.Elapsed += OnGripDrag;
			}
			_gripTimer.Start();
			p_args.Handled = true;
		}

		/// <summary>Polls the real left button, instead of treating the gesture as one continuous drag event.</summary>
		private void OnGripDrag(object p_sender, EventArgs p_args)
		{
			// A released button, a disposed dialog or a missing splitter ends the drag.
			if(IsDisposed || _splitter == null || Mouse.Buttons != MouseButtons.Primary)
			{
				_gripTimer?.Stop();
				// An ended gesture is saved once, instead of on every pixel of it.
				if(!IsDisposed)
					SaveSettings();
				return;
			}
			int n_position = GripPosition(_gripStartPosition, _gripStartY, Mouse.Position.Y);
			if(n_position != _splitter.Position)
				_splitter.Position = n_position;
		}

		/// <summary>Never below the list's minimum height.</summary>
		internal static int GripPosition(int n_start, float f_startY, float f_nowY)
		{
			// For example, starting at 170 and moving up by 80 gives 90, which is raised to 115.
			int n_position = n_start + (int)Math.Round(f_nowY - f_startY);
			return n_position < LIST_MIN_HEIGHT ? LIST_MIN_HEIGHT : n_position;
		}

		/// <summary>Re-marks the rows a reorder moved.</summary>
		private void RestoreSelection(IList<Guid> v_ids)
		{
			if(v_ids == null || v_ids.Count == 0)
				return;
			List<int> v_wanted = new List<int>();
			for(int n_index = 0; n_index < _rows.Count; n_index++)
			{
				if(v_ids.Contains(_rows[n_index].Id))
					v_wanted.Add(n_index);
			}
			// An empty result keeps the current grid selection, for example when no selected row
			// survived the rebuild.
			if(v_wanted.Count == 0 || SameRows(v_wanted, _list.SelectedRows))
				return;
			// Keeps the grid's SelectionChanged from rebuilding the highlight while the code sets
			// the rows.
			_syncingSelection = true;
			try
			{
				_list.SelectedRows = v_wanted;
			}
			finally
			{
				_syncingSelection = false;
			}
		}

		private void OnSortColumn(GridColumn p_column)
		{
			int n_column = _list.Columns.IndexOf(p_column);
			if(n_column < 0)
				return;
			// A second click on the same column reverses the order. A new column starts ascending.
			if(n_column == _sortColumn)
				_sortDescending = !_sortDescending;
			else
			{
				_sortColumn = n_column;
				_sortDescending = false;
			}
			// Headers are rebuilt from the saved originals, so the arrow mark never piles up.
			for(int n_index = 0; n_index < _list.Columns.Count && n_index < _headers.Count; n_index++)
				_list.Columns[n_index].HeaderText = n_index == n_column
					 ? _headers[n_index] + (_sortDescending ? "  ▼" : "  ▲")
					 : _headers[n_index];
			UpdateLists();
			UpdateHighlight();
		}

		/// <summary>
		/// Sorts by the clicked column. Number columns put rows without a value last.
		/// </summary>
		private void Sort(List<TargetRow> v_rows)
		{
			if(_sortColumn < 0 || v_rows.Count < 2)
				return;
			IEnumerable<TargetRow> v_sorted;
			switch(_sortColumn)
			{
				// By object kind.
				case 0: v_sorted = OrderNumber(v_rows, r => (int)r.Kind); break;
				case 1: v_sorted = OrderText(v_rows, r => r.Name); break;
				case 2: v_sorted = OrderText(v_rows, r => r.Layer); break;
				case 3: v_sorted = OrderText(v_rows, r => r.Material); break;
				case 4: v_sorted = OrderNumber(v_rows, r => r.MassValue); break;
				case 5: v_sorted = OrderNumber(v_rows, r => r.DensityValue); break;
				case 6: v_sorted = OrderNumber(v_rows, r => r.FrictionValue); break;
				// Fixed rows sort as 1 and the others as 0, so ascending shows the free rows
				// first.
				case 7: v_sorted = OrderNumber(v_rows, r => (r.Fixed == true) ? 1.0 : 0.0); break;
				default: return;
			}
			List<TargetRow> v_ordered = new List<TargetRow>(v_sorted);
			v_rows.Clear();
			v_rows.AddRange(v_ordered);
		}

		private IEnumerable<TargetRow> OrderText(List<TargetRow> v_rows, Func<TargetRow, string> p_key)
		{
			return _sortDescending
				 ? v_rows.OrderByDescending(p_key, StringComparer.CurrentCultureIgnoreCase)
				 : v_rows.OrderBy(p_key, StringComparer.CurrentCultureIgnoreCase);
		}

		private IEnumerable<TargetRow> OrderNumber(List<TargetRow> v_rows, Func<TargetRow, double> p_key)
		{
			List<TargetRow> v_known = new List<TargetRow>();
			List<TargetRow> v_unknown = new List<TargetRow>();
			foreach(TargetRow v_row in v_rows)
			{
				// Rows without a number go last in both directions, including descending.
				if(double.IsNaN(p_key(v_row)))
					v_unknown.Add(v_row);
				else
					v_known.Add(v_row);
			}
			IEnumerable<TargetRow> v_sorted = _sortDescending ? v_known.OrderByDescending(p_key) : v_known.OrderBy(p_key);
			List<TargetRow> v_ordered = new List<TargetRow>(v_sorted);
			v_ordered.AddRange(v_unknown);
			return v_ordered;
		}

		/// <summary>Clicks in the viewport move the list selection to match.</summary>
		private void SyncSelectionFromViewport()
		{
			if(IsDisposed || _list == null)
				return;
			List<int> v_rows = new List<int>();
			for(int n_index = 0; n_index < _rows.Count; n_index++)
			{
				RhinoObject v_object = _doc.Objects.FindId(_rows[n_index].Id);
				if(v_object != null && v_object.IsSelected(false) != 0)
					v_rows.Add(n_index);
			}
			if(SameRows(v_rows, _list.SelectedRows))
				return;
			_syncingSelection = true;
			try
			{
				_list.SelectedRows = v_rows;
				if(v_rows.Count > 0)
					_list.ScrollToRow(v_rows[0]);
			}
			finally
			{
				_syncingSelection = false;
			}
			UpdateHighlight();
		}

		private static bool SameRows(List<int> v_wanted, IEnumerable<int> v_current)
		{
			int n_index = 0;
			// Compares in order, so the same rows in another order count as different and are set
			// again.
			foreach(int n_row in v_current)
			{
				if(n_index >= v_wanted.Count || v_wanted[n_index] != n_row)
					return false;
				n_index++;
			}
			// Equal only when both lists have the same length.
			return n_index == v_wanted.Count;
		}

		/// <summary>An edit applies to the selection when the row is part of one, like the density and fixed toggles.</summary>
		private List<Guid> EditScope(Guid p_id)
		{
			List<Guid> v_selected = SelectedTargets();
			// Only a multi-row selection containing the edited row widens the edit. Otherwise only
			// that row changes.
			return v_selected.Count > 1 && v_selected.Contains(p_id) ? v_selected : new List<Guid> { p_id };
		}

		private ContextMenu BuildListMenu()
		{
			ContextMenu v_menu = new ContextMenu();
			var v_on = new ButtonMenuItem { Text = GL.STR("Menu fixed on") };
			v_on.Click += (s, e) => ApplyFixed(true);
			v_menu.Items.Add(v_on);
			var v_off = new ButtonMenuItem { Text = GL.STR("Menu fixed off") };
			v_off.Click += (s, e) => ApplyFixed(false);
			v_menu.Items.Add(v_off);
			v_menu.Items.Add(new SeparatorMenuItem());
			var v_friction = new ButtonMenuItem { Text = GL.STR("Menu set friction") };
			v_friction.Click += (s, e) => AskAndApply(false);
			v_menu.Items.Add(v_friction);
			var v_density = new ButtonMenuItem { Text = GL.STR("Menu set density") };
			v_density.Click += (s, e) => AskAndApply(true);
			v_menu.Items.Add(v_density);
			return v_menu;
		}

		private void ApplyFixed(bool b_fixed)
		{
			List<Guid> v_selected = SelectedTargets();
			if(v_selected.Count == 0)
				return;
			bool b_changed = false;
			foreach(Guid v_id in v_selected)
				b_changed |= b_fixed ? _fixedObjects.Add(v_id) : _fixedObjects.Remove(v_id);
			if(b_changed)
				Refresh();
		}

		/// <summary>Leave the text empty to clear the override, so the context menu can reset across a selection.</summary>
		private void AskAndApply(bool b_density)
		{
			List<Guid> v_selected = SelectedTargets();
			if(v_selected.Count == 0)
				return;
			string s_value;
			// The edit box starts empty, so confirming it unchanged removes the overrides.
			if(!Rhino.UI.Dialogs.ShowEditBox(GL.STR(b_density ? "Column density" : "Column friction"),
				 GL.STR("Menu apply to", v_selected.Count), "", false, out s_value))
				return;
			if(ApplyOverride(v_selected, s_value, b_density))
				Refresh();
		}

		/// <summary>
		/// On macOS, a double-click into an editable grid cell does not start typing in it, so the edit is begun explicitly.
		/// Elsewhere Eto places the insertion point itself, so the handler stays out of the way there.
		/// </summary>
		private void BeginEditOnMac(GridView p_grid, GridCellMouseEventArgs p_args)
		{
			if(!MAC_BEGIN_EDIT || p_grid == null || p_args == null)
				return;
			GridColumn v_column = p_args.GridColumn;
			if(v_column == null || !v_column.Editable || !(v_column.DataCell is TextBoxCell))
				return;
			int n_row = p_args.Row;
			int n_column = p_args.Column;
			if(n_row < 0 || n_column < 0)
				return;
			// After the click has finished being processed, so BeginEdit is not undone by it.
			Application.Instance.AsyncInvoke(() =>
			{
				if(IsDisposed)
					return;
				try
				{
					p_grid.BeginEdit(n_row, n_column);
				}
				catch(Exception e_ex)
				{
					RhinoApp.WriteLine("BalanceSim: " + e_ex.Message);
				}
			});
		}

		/// <summary>Sum over this object's parts in all bodies.</summary>
		private string MassOf(Guid p_id)
		{
			if(_result == null)
				return "-";
			double f_mass = 0;
			bool b_found = false;
			foreach(BodyResult v_entry in _result.Bodies)
			{
				foreach(MassPart v_part in v_entry.Body.Parts)
				{
					if(v_part.ObjectId == p_id || v_part.InstanceObjectId == p_id)
					{
						f_mass += v_part.Mass;
						b_found = true;
					}
				}
			}
			// An object that appears in no body shows "-", not 0 g.
			return b_found ? f_mass.ToString("F2") + " g" : "-";
		}

		/// <summary>"†" when overridden, "*" when falling back to the default, "‡" when inherited from the material.</summary>
		private string DensityOf(Guid p_id)
		{
			if(_result == null)
				return "-";
			double f_min = double.MaxValue;
			double f_max = double.MinValue;
			bool b_found = false;
			bool b_override = false;
			bool b_default = false;
			bool b_inherited = false;
			foreach(BodyResult v_entry in _result.Bodies)
			{
				foreach(MassPart v_part in v_entry.Body.Parts)
				{
					if(v_part.ObjectId != p_id && v_part.InstanceObjectId != p_id)
						continue;
					b_found = true;
					if(v_part.Density < f_min) f_min = v_part.Density;
					if(v_part.Density > f_max) f_max = v_part.Density;
					if(v_part.DensityOrigin == DensityOrigin.Default) b_default = true;
					else if(v_part.DensityOrigin == DensityOrigin.Inherited) b_inherited = true;
					else if(v_part.DensityOrigin == DensityOrigin.Override) b_override = true;
				}
			}
			if(!b_found)
				return "-";
			// The origin marks last so scanning down the column shows which rows to edit back.
			return (f_max - f_min <= 1e-9 ? f_min.ToString("0.####") : f_min.ToString("0.###") + "~" + f_max.ToString("0.###"))
			   + (b_override ? "†" : "") + (b_default ? "*" : "") + (b_inherited ? "‡" : "");
		}

		/// <summary>
		/// The material name the analysis used first.
		///
		/// The "Material" user text is only a fallback for objects not analyzed, e.g. one set in Properties > User Text.
		/// </summary>
		private string MaterialOf(Guid p_id, RhinoObject p_object)
		{
			string s_fromBody = null;
			bool b_mixed = false;
			if(_result != null)
			{
				foreach(BodyResult v_entry in _result.Bodies)
				{
					foreach(MassPart v_part in v_entry.Body.Parts)
					{
						if((v_part.ObjectId == p_id || v_part.InstanceObjectId == p_id)
						  && !string.IsNullOrWhiteSpace(v_part.MaterialName))
						{
							if(s_fromBody == null)
								s_fromBody = v_part.MaterialName.Trim();
							else if(!string.Equals(s_fromBody, v_part.MaterialName.Trim(), StringComparison.OrdinalIgnoreCase))
								b_mixed = true;
						}
					}
				}
			}
			if(s_fromBody != null)
				// An object's parts can carry more than one material.
				return b_mixed ? s_fromBody + "…" : s_fromBody;

			if(p_object == null)
				return "-";
			// The attribute text comes first, then the geometry's text.
			string s_text = p_object.Attributes?.GetUserString("Material");
			if(string.IsNullOrWhiteSpace(s_text))
				s_text = p_object.Geometry?.GetUserString("Material");
			return string.IsNullOrWhiteSpace(s_text) ? "" : s_text.Trim();
		}

		/// <summary>An override carries a "†", a default value a "*". "-" when the object is missing.</summary>
		private string FrictionOf(Guid p_id)
		{
			double f_override;
			if(_frictionOverride.TryGetValue(p_id, out f_override))
				return f_override.ToString("0.###") + "†";

			RhinoObject v_object = _doc.Objects.FindId(p_id);
			if(v_object == null)
				return "-";

			FrictionInfo v_info = FrictionResolver.Resolve(v_object, _options.Friction, null);
			string s_value = v_info.Friction.ToString("0.###");
			if(v_info.Origin == FrictionOrigin.Default)
				return s_value + "*";
			return s_value;
		}

		/// <summary>Applies or clears an override typed into the grid, for the row or the selection it belongs to.</summary>
		internal void SetOverride(Guid p_id, string s_value, bool b_density)
		{
			if(!ApplyOverride(EditScope(p_id), s_value, b_density))
				return;
			// AsyncInvoke runs after the grid's own value set.
			Application.Instance.AsyncInvoke(() => { if(!IsDisposed) Refresh(); });
		}

		/// <summary>True when something changed.</summary>
		private bool ApplyOverride(IList<Guid> v_ids, string s_value, bool b_density)
		{
			if(v_ids == null || v_ids.Count == 0)
				return false;
			Dictionary<Guid, double> v_dictionary = b_density ? _densityOverride : _frictionOverride;

			// Trailing legend marks are stripped first, so a clipboard copy of the cell value does not turn a clear into a parse failure.
			string s_trim = s_value == null ? "" : s_value.Trim();
			// Anything from the first bracket on is cut off. For example, "2.5 (steel)" becomes
			// "2.5". A bracket at the very start stays, and parsing then fails.
			int n_paren = s_trim.IndexOf('(');
			if(n_paren > 0)
				s_trim = s_trim.Substring(0, n_paren).Trim();
			s_trim = StripMarks(s_trim);
			// An empty text after cutting means the override is removed.
			bool b_clear = s_trim.Length == 0;
			double f_value = 0;
			if(!b_clear)
			{
				bool b_ok = b_density
					 ? DensityResolver.TryParseDensity(s_trim, out f_value)
					 : FrictionResolver.TryParseFriction(s_trim, out f_value);
				// A value that cannot be parsed changes nothing for any of the ids.
				if(!b_ok)
					return false;
			}

			bool b_changed = false;
			foreach(Guid v_id in v_ids)
			{
				if(b_clear)
				{
					if(!v_dictionary.Remove(v_id))
						continue;
				}
				else
				{
					double f_old;
					// An equal value counts as no change, so no refresh runs.
					if(v_dictionary.TryGetValue(v_id, out f_old) && f_old == f_value)
						continue;
					v_dictionary[v_id] = f_value;
				}
				// Only density affects the mass, so a friction change keeps the cache.
				if(b_density)
					_massCache.Forget(v_id);
				b_changed = true;
			}
			return b_changed;
		}

		/// <summary>The Fixed check box, applied to the selection when the row is part of one.</summary>
		internal void SetFixed(Guid p_id, bool b_fixed)
		{
			bool b_changed = false;
			foreach(Guid v_id in EditScope(p_id))
				b_changed |= b_fixed ? _fixedObjects.Add(v_id) : _fixedObjects.Remove(v_id);
			if(!b_changed)
				return;

			Application.Instance.AsyncInvoke(() => { if(!IsDisposed) Refresh(); });
		}
		#region Simulation

		private void OnSimulate()
		{
			// The solve below runs on the document thread and pumps the message queue for progress, so a second Simulate click can start one inside the first. Ignoring it is the only safe answer.
			if(_busy)
				return;

			StopAnimation();
			// Nothing analyzed, nothing to simulate.
			if(_result == null || _result.IsEmpty)
				return;
			// The old trajectories are removed before every path, including Settle and the engine.
			_trajectories.Clear();
			_motionCompact = null;
			_engineResult = false;

			// Settle moves each body to its resting pose, without a trajectory.
			if(UseSettle())
			{
				OnSettle();
				return;
			}

			// Bodies that may touch each other run in the rigid body engine.
			if(UseEngine())
			{
				SimulateMultiBody();
				return;
			}

			ContactOptions v_contact = BalanceAnalyzer.ContactOptionsFor(_doc, _result.GroundPlane);
			TippingOptions v_sim = TippingOptions.FromDocument(_doc);
			// A sustained load acts for the whole motion.
			v_sim.SustainedLoad = _sustained.Checked == true;

			// Each body gets the loads nearest to it.
			List<ExternalLoad> v_active = ActiveLoads();
			StringBuilder v_text = new StringBuilder();
			bool b_anyMotion = false;
			WhileSolving(() =>
			{
				for(int n_index = 0; n_index < _result.Bodies.Count; n_index++)
				{
					if(_stopSolve) break;
					ShowProgress(n_index, _result.Bodies.Count);

					BodyResult v_entry = _result.Bodies[n_index];
					List<ExternalLoad> v_bodyLoads = LoadsFor(v_entry, v_active);
					// A fixed body stays where it is.
					TippingTrajectory v_trajectory = v_entry.IsFixed
						 ? StillTrajectory(v_entry)
						 : TippingSolver.Solve(v_entry.Body, v_entry.Objects, v_contact, _result.GroundPlane, v_sim, v_bodyLoads);
					_trajectories.Add(new BodyTrajectory { Entry = v_entry, Trajectory = v_trajectory, Loads = v_bodyLoads });
					AppendTrajectoryCompact(v_text, v_trajectory);

					// Only a moved body with a non-identity final transform counts as motion.
					if(v_trajectory.Moved && !v_trajectory.FinalTransform.Equals(Transform.Identity))
						b_anyMotion = true;
				}
			});
			if(_stopSolve)
				v_text.AppendLine("  · " + GL.STR("Simulate stopped"));
			AppendSolveElapsed(v_text);
			RecordDuration();
			_motionCompact = v_text.ToString();
			BuildReport();

			// An export solve keeps the objects in place and only leaves the trajectories.
			if(_solveOnly || !b_anyMotion)
				return;

			if(_showAnimation.Checked == true)
				StartAnimation();
			else
				// Off applies the final poses at once.
				ApplyFinalPoses();
		}

		/// <summary>One frame, no motion.</summary>
		private static TippingTrajectory StillTrajectory(BodyResult p_entry)
		{
			TippingTrajectory v_still = new TippingTrajectory();
			// Time 0 with the identity, so playing it does not move anything.
			v_still.Frames.Add(new TippingFrame { Time = 0.0, Xform = Transform.Identity, CenterOfMass = p_entry.Body.CenterOfMass });
			return v_still;
		}

		/// <summary>Auto uses the engine when bodies may interact, Engine whenever there are bodies.</summary>
		private bool UseEngine()
		{
			// Auto picks the engine only when bodies might interact. Without the dropdown this is
			// the Auto behaviour.
			if(_physics == null || _physics.SelectedIndex == 0)
				return MultiBodySolver.MightInteract(_result.Bodies);
			// Tipping (1) and Settle (2) never use the engine here.
			return _physics.SelectedIndex == 3 && _result.Bodies.Count > 0;
		}

		private bool UseSettle()
		{
			return _physics != null && _physics.SelectedIndex == 2;
		}

		/// <summary>Solves all bodies together in the rigid body engine.</summary>
		private void SimulateMultiBody()
		{
			// Settings shared with the command and stored on the document, where an absent key falls back to the defaults.
			MultiBodyOptions v_options = MultiBodyOptions.FromDocument(_doc);
			v_options.SustainedLoad = _sustained.Checked == true;
			// Fast solve gives up determinism for speed.
			v_options.Deterministic = _fastSolve == null || _fastSolve.Checked != true;

			List<ExternalLoad> v_active = ActiveLoads();
			List<List<ExternalLoad>> v_perBody = new List<List<ExternalLoad>>(_result.Bodies.Count);
			foreach(BodyResult v_entry in _result.Bodies)
				v_perBody.Add(LoadsFor(v_entry, v_active));

			List<TippingTrajectory> v_trajectories = SolveWithProgress(v_options, v_perBody);

			bool b_anyMotion = false;
			double f_duration = 0;
			int n_overturned = 0;
			// Guarded on both lengths, because a stopped solve can return fewer trajectories than
			// there are bodies.
			for(int n_index = 0; n_index < v_trajectories.Count && n_index < _result.Bodies.Count; n_index++)
			{
				TippingTrajectory v_trajectory = v_trajectories[n_index];
				_trajectories.Add(new BodyTrajectory
				{
					Entry = _result.Bodies[n_index],
					Trajectory = v_trajectory,
					Loads = n_index < v_perBody.Count ? v_perBody[n_index] : new List<ExternalLoad>()
				});
				f_duration = Math.Max(f_duration, v_trajectory.Duration);
				if(v_trajectory.Moved && !v_trajectory.FinalTransform.Equals(Transform.Identity))
				{
					b_anyMotion = true;
					// A body that returned upright or never started counts as moved but not as overturned.
					if(v_trajectory.Outcome == TippingOutcome.Overturned)
						n_overturned++;
				}
			}
			_lastDuration = f_duration;

			StringBuilder v_text = new StringBuilder();
			v_text.AppendLine(GL.STR("Compact collapse", v_trajectories.Count, n_overturned, f_duration.ToString("F2")));
			AppendSolveElapsed(v_text);
			if(!v_options.Deterministic) v_text.AppendLine("  · " + GL.STR("Collapse fast solve"));
			if(_stopSolve)
				v_text.AppendLine("  · " + GL.STR("Simulate stopped"));
			else if(f_duration >= v_options.MaxSeconds - v_options.TimeStep)
				v_text.AppendLine("  · " + GL.STR("Collapse still moving", v_options.MaxSeconds.ToString("F0")));
			// A sustained load that still speeds a body up at the end.
			if(v_options.SustainedLoad && LoadedStillAccelerating(v_perBody, v_options.RestSpeed))
				v_text.AppendLine("  · " + GL.STR("Collapse sustained"));
			// A gap under the bodies that closed before the motion.
			// The solver records it on one trajectory, which need not be the first.
			double f_preDrop = 0.0;
			foreach(TippingTrajectory v_run in v_trajectories)
				f_preDrop = Math.Max(f_preDrop, v_run.PreDropDistance);
			if(f_preDrop > 0.0)
				v_text.AppendLine("  · " + GL.STR("Dropped before animating", f_preDrop.ToString("F3")));
			int n_fixed = 0;
			foreach(BodyResult v_entry in _result.Bodies)
			{
				if(v_entry.IsFixed)
					n_fixed++;
			}
			if(n_fixed > 0)
				v_text.AppendLine("  · " + GL.STR("Collapse fixed", n_fixed));
			// Bodies that overlap at the start.
			int n_overlap = MultiBodySolver.OverlappingBodies(_result.Bodies, _doc.ModelAbsoluteTolerance);
			if(n_overlap > 0)
				v_text.AppendLine("  · " + GL.STR("Collapse concave", n_overlap));
			_motionCompact = v_text.ToString();
			_engineResult = true;
			BuildReport();

			if(_solveOnly || !b_anyMotion)
				return;

			if(_showAnimation.Checked == true)
				StartAnimation();
			else
				ApplyFinalPoses();
		}

		/// <summary>
		/// A note of how long the solve ran, left out when it took under a second.
		/// </summary>
		private void AppendSolveElapsed(StringBuilder p_text)
		{
			if(_lastSolveSeconds < 1.0)
				return;
			p_text.AppendLine("  · " + GL.STR("Solve elapsed", _lastSolveSeconds.ToString("F1"), Environment.ProcessorCount));
		}

		private void RecordDuration()
		{
			double f_duration = 0;
			foreach(BodyTrajectory v_entry in _trajectories)
				f_duration = Math.Max(f_duration, v_entry.Trajectory.Duration);
			_lastDuration = f_duration;
		}

		/// <summary>Runs the multi-body solve with progress shown and Escape or Stop ending it.</summary>
		private List<TippingTrajectory> SolveWithProgress(MultiBodyOptions p_options, IList<List<ExternalLoad>> v_loads)
		{
			List<TippingTrajectory> v_result = null;
			WhileSolving(() =>
			{
				v_result = MultiBodySolver.Solve(_doc, _result.Bodies, _result.GroundPlane, p_options, v_loads,
					 ShowProgress, () => _stopSolve);
			});
			return v_result ?? new List<TippingTrajectory>();
		}

		/// <summary>
		/// Runs a solve on the document thread. Busy stays set meanwhile, so no option change or second Simulate click can start another one inside it.
		/// </summary>
		private void WhileSolving(System.Action p_work)
		{
			// Restored at the end instead of being set to false, so a solve started from an
			// already busy state does not clear that state early.
			bool b_wasBusy = _busy;
			// The summary text from before the solve comes back once the progress text is no
			// longer needed.
			string s_message = _summary != null ? _summary.Text : null;
			_busy = true;
			_solving = true;
			_stopSolve = false;
			_progressSince = Stopwatch.StartNew();
			// Negative infinity makes the first progress call always draw.
			_progressDrawn = double.NegativeInfinity;
			EnableActions(false);
			// Subscribed only for the duration of the solve, and removed in finally even when the
			// solve throws.
			RhinoApp.EscapeKeyPressed += OnEscapeSolve;
			try
			{
				p_work();
			}
			finally
			{
				RhinoApp.EscapeKeyPressed -= OnEscapeSolve;
				if(_progressDialog != null)
				{
					_progressDialog.Finish();
					_progressDialog.Dispose();
					_progressDialog = null;
				}
				// Measured from the same clock as the progress display, so it includes the time
				// the dialog was open.
				_lastSolveSeconds = _progressSince != null ? _progressSince.Elapsed.TotalSeconds : 0.0;
				_solving = false;

				_busy = b_wasBusy;
				if(_summary != null && s_message != null)
					_summary.Text = s_message;
				EnableActions(true);
			}
		}

		/// <summary>
		/// Shows the solve's progress in the summary line, and in a progress dialog once the solve takes longer than PROGRESS_POPUP_DELAY.
		/// </summary>
		private void ShowProgress(double f_done, double f_total)
		{
			// Drawn at most every PROGRESS_INTERVAL seconds.
			double f_elapsed = _progressSince != null ? _progressSince.Elapsed.TotalSeconds : 0.0;
			// With an interval of 0.1 s, calls at 0.05 s and 0.12 s after the last draw lead to
			// only one redraw, at 0.12 s.
			if(f_elapsed - _progressDrawn < PROGRESS_INTERVAL)
				return;
			_progressDrawn = f_elapsed;

			int n_bodies = _result != null ? _result.Bodies.Count : 0;
			// Whole percent, truncated. For example, 3 of 8 done gives 37.
			int n_done = f_total > 0 ? (int)(f_done / f_total * 100.0) : 0;

			if(_summary != null)
				_summary.Text = GL.STR("Simulate progress", n_bodies, n_done);

			// The dialog opens only once the solve has run for at least 0.4 s, so short solves
			// show nothing but the summary line.
			if(_progressDialog == null && f_elapsed >= PROGRESS_POPUP_DELAY)
			{
				_progressDialog = new SolveProgressDialog(this);
				_progressDialog.ShowOver(this);
			}
			if(_progressDialog != null)
			{
				_progressDialog.Report(n_bodies, n_done);
				// Cancelling in the dialog sets the same flag as Escape and the Stop button.
				if(_progressDialog.Cancelled)
					_stopSolve = true;
			}
			// The caller still runs on the document thread, so events are processed to react to the Escape key and repaint the viewport.
			Rhino.RhinoApp.Wait();
		}

		/// <summary>RhinoApp.EscapeKeyPressed raises on the document thread, which is where the solve loop checks the flag.</summary>
		private void OnEscapeSolve(object p_sender, EventArgs p_args)
		{
			_stopSolve = true;
		}

		/// <summary>Moves each free body to its resting pose, as one undo step.</summary>
		private void OnSettle()
		{
			if(_busy)
				return;

			StopAnimation();
			// Nothing analyzed, nothing to settle.
			if(_result == null || _result.IsEmpty)
				return;
			StringBuilder v_text = new StringBuilder();

			ContactOptions v_contact = BalanceAnalyzer.ContactOptionsFor(_doc, _result.GroundPlane);
			List<ExternalLoad> v_active = ActiveLoads();
			bool b_anyMotion = false;
			// Set around the changes, so the document events raised by the moves do not trigger a
			// refresh.
			_suppressEvents = true;
			uint v_undo = _doc.BeginUndoRecord(GL.STR("physics Settle"));
			try
			{
				foreach(BodyResult v_entry in _result.Bodies)
				{
					if(v_entry.IsFixed)
						continue;
					List<ExternalLoad> v_bodyLoads = LoadsFor(v_entry, v_active);
					RestingPoseResult v_pose = RestingPoseSolver.Solve(v_entry.Body, v_entry.Objects, v_contact,
						 _result.GroundPlane, v_bodyLoads, _sustained.Checked == true);
					foreach(string s_note in v_pose.Warnings)
						v_text.AppendLine("  · " + s_note);
					// No text about settling is given for a body already at rest and not dropped.
					// That body is not moved either.
					if(v_pose.AlreadyStable && v_pose.DropDistance == 0.0)
						v_text.AppendLine(GL.STR("Already resting"));
					else
					{
						if(v_pose.Iterations > 0)
							v_text.AppendLine(GL.STR("Settled", v_pose.Iterations, v_pose.TotalRotationDegrees.ToString("F2")));
						if(v_pose.DropDistance != 0.0)
							// Signed, so an upward move shows as such.
							v_text.AppendLine(GL.STR("Dropped to ground", v_pose.DropDistance.ToString("F3")));
						if(!v_pose.Converged)
							v_text.AppendLine("  · " + GL.STR("Settle did not converge", 64));
						if(ApplyPose(v_entry, v_pose.Transform, v_bodyLoads))
							b_anyMotion = true;
					}
				}
			}
			finally
			{
				// Closed in finally, so an error halfway still closes the undo record.
				_doc.EndUndoRecord(v_undo);
				_suppressEvents = false;
			}
			_motionCompact = v_text.ToString();
			if(b_anyMotion)
				_doc.Views.Redraw();
			Refresh();
		}
		/// <summary>No per frame viewport work. Also counted as one undo step, so the whole motion can be taken back at once.</summary>
		private void ApplyFinalPoses()
		{
			_suppressEvents = true;
			uint v_undo = _doc.BeginUndoRecord(GL.STR("Button simulate"));
			try
			{
				foreach(BodyTrajectory v_entry in _trajectories)
					ApplyPose(v_entry.Entry, v_entry.Trajectory.FinalTransform, v_entry.Loads);
			}
			finally
			{
				_doc.EndUndoRecord(v_undo);
				_suppressEvents = false;
			}
			_doc.Views.Redraw();
			Refresh();
		}

		private void OnReset()
		{
			if(_busy)
				return;

			StopAnimation();
			// Also clears the motion summary, otherwise a reset would leave the old outcome on screen.
			_motionCompact = null;
			_trajectories.Clear();
			_engineResult = false;

			bool b_restored = false;
			_suppressEvents = true;
			uint v_undo = _doc.BeginUndoRecord(GL.STR("Button reset"));
			try
			{
				// Both list lengths are checked, so a mismatch after edits does not throw.
				for(int n_index = 0; n_index < _targets.Count && n_index < _origin.Count; n_index++)
				{
					if(Restore(n_index))
						b_restored = true;
				}
				// Loads that moved with their bodies go back to where they were.
				for(int n_index = 0; n_index < _loads.Count && n_index < _loadOrigin.Count; n_index++)
				{
					// Loads with no recorded origin stay where they are.
					if(_loadOrigin[n_index] == null)
						continue;
					_loads[n_index].Point = _loadOrigin[n_index].Value;
					_loadOrigin[n_index] = null;
					b_restored = true;
				}
				if(b_restored)
					_doc.Views.Redraw();
			}
			finally
			{
				_doc.EndUndoRecord(v_undo);
				_suppressEvents = false;
			}
			Refresh();
		}

		/// <summary>Puts one target back to its original geometry. True when something changed.</summary>
		private bool Restore(int n_index)
		{
			OriginalState v_origin = _origin[n_index];
			if(v_origin == null)
				return false;
			Guid v_currentId = _targets[n_index];

			// The simulated copy is gone, the recorded original may still be there.
			if(_doc.Objects.FindId(v_currentId) == null)
			{
				// Reached when the moved copy was deleted, for example by undo, but the object
				// with the recorded id still exists. The row points back to that object instead of
				// being restored.
				if(_doc.Objects.FindId(v_origin.Id) == null)
					return false;
				// Back to the original id.
				_targets[n_index] = v_origin.Id;
				_applied[n_index] = Transform.Identity;
				_origin[n_index] = null;
				_massCache.Forget(v_currentId);
				return true;
			}

			// Replaces the geometry with a copy of the saved geometry, so the snapshot stays
			// untouched if a later Reset runs.
			if(!_doc.Objects.Replace(v_currentId, v_origin.Geometry.Duplicate(), true))
				return false;
			// Moving back to the original pose is the same mass-preserving move as any other.
			Transform v_revert;
			// Undoing the accumulated transform moves the cached mass data along with the
			// geometry, so the next analysis needs no new mesh. A transform with no inverse drops
			// the cache entry, and the object is measured again.
			if(_applied[n_index].TryGetInverse(out v_revert))
				_massCache.Move(v_currentId, v_currentId, v_revert);
			else
				_massCache.Forget(v_currentId);
			_applied[n_index] = Transform.Identity;
			_origin[n_index] = null;
			return true;
		}

		/// <summary>Moves a body's objects and the loads on it, remembering the originals for Reset.</summary>
		private bool ApplyPose(BodyResult p_entry, Transform p_xform, IList<ExternalLoad> v_loads)
		{
			// An identity transform moves nothing, so it counts as no change and no snapshot is
			// taken.
			if(p_entry == null || p_xform.Equals(Transform.Identity))
				return false;

			// A body can be several objects, and all of them move together.
			for(int n_index = 0; n_index < p_entry.Objects.Count; n_index++)
			{
				Guid v_currentId = p_entry.Objects[n_index].Id;
				int n_target = _targets.IndexOf(v_currentId);
				// Taken before the transform below, so the snapshot holds the geometry from before
				// the first move. Remember keeps only the first snapshot per row.
				Remember(n_target, p_entry.Objects[n_index]);

				// The returned id is the one the object carries after the move. Guid.Empty means
				// the move did not happen.
				Guid v_movedId = _doc.Objects.Transform(v_currentId, p_xform, true);
				// An object that could not be moved is skipped.
				if(v_movedId == Guid.Empty)
					continue;

				// Otherwise the next analysis would read this body's mass and center from a mesh sitting in its old pose.
				_massCache.Move(v_currentId, v_movedId, p_xform);
				// The moved object is a new id, so later passes keep working from it.
				if(n_target >= 0)
				{
					_targets[n_target] = v_movedId;
					if(n_target < _applied.Count)
						_applied[n_target] = p_xform * _applied[n_target];
				}
				RhinoObject v_moved = _doc.Objects.FindId(v_movedId);
				if(v_moved != null)
					p_entry.Objects[n_index] = v_moved;
			}

			if(v_loads == null)
				return true;
			// Loads on this body move with it.
			foreach(ExternalLoad v_load in v_loads)
			{
				// The first origin is kept, so Reset goes back to the load's place before any motion.
				int n_loadIndex = _loads.IndexOf(v_load);
				// Only the point from before the first motion is stored. Later steps of the same
				// animation leave it alone.
				if(n_loadIndex >= 0 && n_loadIndex < _loadOrigin.Count && _loadOrigin[n_loadIndex] == null)
					_loadOrigin[n_loadIndex] = v_load.Point;
				// Point3d is a value type, so it is copied, transformed and written back.
				// Transforming it in place on the property would change only a copy.
				Point3d v_point = v_load.Point;
				v_point.Transform(p_xform);
				v_load.Point = v_point;
			}
			return true;
		}

		private void Remember(int n_index, RhinoObject p_object)
		{
			if(n_index < 0 || n_index >= _origin.Count || _origin[n_index] != null)
				return;
			GeometryBase v_geometry = p_object?.Geometry;
			if(v_geometry == null)
				return;
			_origin[n_index] = new OriginalState { Id = p_object.Id, Geometry = v_geometry.Duplicate() };
		}

		/// <summary>
		/// True when a loaded body is still speeding up at the end of the run, compared with its speed halfway.
		/// </summary>
		private bool LoadedStillAccelerating(IList<List<ExternalLoad>> v_perBody, double f_restSpeed)
		{
			if(v_perBody == null)
				return false;
			for(int n_index = 0; n_index < _trajectories.Count; n_index++)
			{
				if(n_index >= v_perBody.Count || v_perBody[n_index] == null || v_perBody[n_index].Count == 0)
					continue;
				List<TippingFrame> v_frames = _trajectories[n_index].Trajectory?.Frames;
				// Needs at least eight frames, so that the middle and end speeds come from
				// different parts of the motion.
				if(v_frames == null || v_frames.Count < 8)
					continue;
				double f_mid = FrameSpeed(v_frames, v_frames.Count / 2);
				double f_end = FrameSpeed(v_frames, v_frames.Count - 1);
				// For example, with a rest speed of 0.01 and a mid-run speed of 0.5, an end speed
				// of 0.61 counts. An end speed of 0.6 is not more than 1.2 times the middle, so it
				// does not count.
				if(f_end > f_mid * ACCELERATING_RATIO && f_end > f_restSpeed * 4.0)
					return true;
			}
			return false;
		}

		private const double ACCELERATING_RATIO = 1.2;

		/// <summary>Distance between consecutive centers of mass over their time gap. 0 when the frame has no earlier neighbor.</summary>
		private static double FrameSpeed(IList<TippingFrame> v_frames, int n_index)
		{
			// Walks back past frames with zero or negative time gaps, up to the first usable pair.
			for(int n_step = Math.Min(n_index, v_frames.Count - 1); n_step >= 1; n_step--)
			{
				double f_gap = v_frames[n_step].Time - v_frames[n_step - 1].Time;
				if(f_gap <= 0)
					continue;
				return v_frames[n_step - 1].CenterOfMass.DistanceTo(v_frames[n_step].CenterOfMass) / f_gap;
			}
			return 0;
		}

		/// <summary>The loads whose point is nearest to this body.</summary>
		private List<ExternalLoad> LoadsFor(BodyResult p_entry, IList<ExternalLoad> v_active)
		{
			List<ExternalLoad> v_loads = new List<ExternalLoad>();
			foreach(ExternalLoad v_load in v_active)
			{
				if(ReferenceEquals(NearestBody(v_load.Point), p_entry))
					v_loads.Add(v_load);
			}
			return v_loads;
		}

		private static readonly double[] SPEEDS = new double[] { 0.1, 0.25, 0.5, 1.0, 2.0 };
		// macOS double-click edit fix. Off elsewhere.
		private static readonly bool MAC_BEGIN_EDIT = Rhino.Runtime.HostUtils.RunningOnOSX;

		private void OnExportSequence()
		{
			if(_busy || _exporting || _result == null || _result.IsEmpty)
				return;
			StopAnimation();
			Rhino.Display.RhinoView v_view = _doc.Views.ActiveView;
			if(v_view == null)
				return;

			SequenceExportDialog v_dialog = new SequenceExportDialog(_sequence, _lastDuration, true);
			if(!v_dialog.ShowModal(this))
				return;
			_sequence = v_dialog.Options;
			SaveSettings();

			// A fresh solve, without moving the objects.
			OnSimulateWithoutMotion();
			if(_trajectories.Count == 0)
				return;

			// Escape during the solve cancels the export too.
			if(_stopSolve)
				return;

			TippingAnimator v_animator = new TippingAnimator(_doc, _conduit);
			foreach(BodyTrajectory v_entry in _trajectories)
				v_animator.Add(v_entry.Trajectory);
			if(v_animator.TrackCount == 0)
				return;
			v_animator.Stepped += OnAnimationStep;
			_busy = true;
			_exporting = true;
			_stopExport = false;
			EnableActions(false);
			_suppressEvents = true;

			RhinoApp.EscapeKeyPressed += OnEscapeExport;
			// The moves during the export fall into one undo step.
			uint v_undo = _doc.BeginUndoRecord(GL.STR("Button sequence"));
			SequenceResult v_result = new SequenceResult();
			try
			{
				v_animator.BeginManual(_result.GroundPlane);
				v_result = SequenceExporter.Save(_doc, v_view, v_animator, _sequence,
					(done, total) =>
					{
						// Progress shows in the summary line.
						_summary.Text = GL.STR("Sequence progress", done + 1, total);
						Rhino.RhinoApp.Wait();
					},
					() => _stopExport);
				// Ends at the final pose, also when stopped.
				v_animator.JumpToEnd();
				v_animator.EndManual();
			}
			finally
			{
				RhinoApp.EscapeKeyPressed -= OnEscapeExport;
				v_animator.Stepped -= OnAnimationStep;
				_doc.EndUndoRecord(v_undo);
				_suppressEvents = false;
				_exporting = false;
				_busy = false;
				EnableActions(true);
			}

			_doc.Views.Redraw();
			Refresh();
			if(v_result.NotSupportedHere)
				RhinoApp.WriteLine(GL.STR("Sequence not supported"));
			else
				RhinoApp.WriteLine(_stopExport
					 ? GL.STR("Sequence stopped", v_result.Saved, _sequence.Folder)
					 : GL.STR("Sequence saved", v_result.Saved, _sequence.Folder));
		}

		/// <summary>Stops the export at the next frame.</summary>
		private void OnEscapeExport(object p_sender, EventArgs p_args)
		{
			_stopExport = true;
		}

		/// <summary>Solves under the current settings without moving the objects.</summary>
		private void OnSimulateWithoutMotion()
		{
			_solveOnly = true;
			try
			{
				OnSimulate();
			}
			finally
			{
				_solveOnly = false;
			}
		}

		private void StartAnimation()
		{
			TippingAnimator v_animator = new TippingAnimator(_doc, _conduit);
			foreach(BodyTrajectory v_entry in _trajectories)
				v_animator.Add(v_entry.Trajectory);
			if(v_animator.TrackCount == 0)
				return;
			_animator = v_animator;
			_animator.Stepped += OnAnimationStep;
			_animator.Finished += OnAnimationFinished;

			_suppressEvents = true;
			// Stays open for the whole animation and is closed in CloseAnimation. Every step
			// applied until then falls into this one undo step.
			_animationUndo = _doc.BeginUndoRecord(GL.STR("Button simulate"));
			RhinoApp.EscapeKeyPressed += OnEscape;
			EnableActions(false);
			// The dropdown index picks the factor from SPEEDS. For example, index 3 plays at 1x.
			_animator.Start(SPEEDS[_speed.SelectedIndex], _result.GroundPlane);
		}
		/// <summary>Jumps to the end first, so the bodies land on their final pose even when stopped half way.</summary>
		private void StopAnimation()
		{
			if(_animator == null)
				return;
			// Cleared before anything else, so the Refresh at the end of this method does not come
			// back into StopAnimation.
			TippingAnimator v_animator = _animator;
			_animator = null;
			v_animator.Finished -= OnAnimationFinished;
			// Runs while Stepped is still subscribed, so the remaining delta up to the final pose
			// is applied to the objects and loads.
			if(!v_animator.Completed)
				v_animator.JumpToEnd();
			v_animator.Stepped -= OnAnimationStep;
			v_animator.Stop();
			// Ends the undo record opened in StartAnimation, so the whole animation is undone as
			// one step.
			CloseAnimation();
			Refresh();
		}

		private void OnAnimationStep(object p_sender, TippingStepEventArgs p_args)
		{
			if(p_args.TrackIndex < 0 || p_args.TrackIndex >= _trajectories.Count)
				return;
			// Each step moves the body's objects and loads by the step's delta.
			BodyTrajectory v_entry = _trajectories[p_args.TrackIndex];
			ApplyPose(v_entry.Entry, p_args.Delta, v_entry.Loads);
		}

		private void OnAnimationFinished(object p_sender, EventArgs p_args)
		{
			TippingAnimator v_animator = p_sender as TippingAnimator;
			// Cleared first, so the Refresh below runs a normal analysis instead of stopping an
			// animation.
			_animator = null;
			if(v_animator != null)
			{
				v_animator.Finished -= OnAnimationFinished;
				v_animator.Stepped -= OnAnimationStep;
			}
			CloseAnimation();
			Refresh();
		}

		/// <summary>Escape can land while a frame is still being drawn, so the stop is queued to run after it.</summary>
		private void OnEscape(object p_sender, EventArgs p_args)
		{
			// Escape with no animation running is left for other handlers.
			if(_animator == null)
				return;
			Application.Instance.AsyncInvoke(() =>
			{
				if(IsDisposed || _animator == null)
					return;
				StopAnimation();
			});
		}

		private void CloseAnimation()
		{
			RhinoApp.EscapeKeyPressed -= OnEscape;
			// Zero means no record is open, so a second close does nothing.
			if(_animationUndo != 0)
			{
				_doc.EndUndoRecord(_animationUndo);
				_animationUndo = 0;
			}
			_suppressEvents = false;
			EnableActions(true);
		}
		/// <summary>Reports analysis progress to the status bar progress meter and the summary line.</summary>
		private void OnProgress(int n_done, int n_total, string s_stage)
		{
			// The meter opens at the first step of each stage that has a known total.
			if(n_total > 0 && n_done == 0)
				StatusBar.ShowProgressMeter(0, n_total, s_stage, true, true);
			StatusBar.UpdateProgressMeter(s_stage, n_done, true);
			StatusBar.SetMessagePane(s_stage);
			if(_summary != null)
				_summary.Text = n_total > 1 ? s_stage + "  (" + (n_done + 1) + "/" + n_total + ")" : s_stage;
			// Keeps the dialog responsive while the analysis runs.
			Rhino.RhinoApp.Wait();
		}

		private void EnableActions(bool b_enabled)
		{
			if(_analyze != null) _analyze.Enabled = b_enabled;
			if(_reset != null) _reset.Enabled = b_enabled;
			// Settle has no trajectory to export, so the export button stays off under Settle.
			if(_sequenceButton != null) _sequenceButton.Enabled = b_enabled && !UseSettle();   // Settle has no trajectory to export.
			if(_simulate == null)
				return;
			// While something runs, Simulate stays usable as its Stop button.
			bool b_running = _animator != null || _exporting || _solving;
			// A bitwise or, so Simulate stays enabled as the Stop button while something runs.
			_simulate.Enabled = b_enabled | b_running;
			_simulate.Text = b_running ? GL.STR("Button stop") : GL.STR("Button simulate");
			_simulate.ToolTip = b_running ? GL.STR("Tip stop") : GL.STR("Tip simulate");
		}
		#endregion

		private void AppendTrajectoryCompact(StringBuilder p_text, TippingTrajectory p_trajectory)
		{
			if(!p_trajectory.Moved || p_trajectory.Outcome == TippingOutcome.ReturnedUpright)
			{
				p_text.AppendLine(GL.STR("Animation outcome", OutcomeText(p_trajectory.Outcome)));
				return;
			}
			p_text.AppendLine(GL.STR("Compact motion", OutcomeText(p_trajectory.Outcome),
				p_trajectory.Duration.ToString("F2"), p_trajectory.TotalRotationDegrees.ToString("F0"), p_trajectory.Impacts));
			if(p_trajectory.Rolling)
				p_text.AppendLine(GL.STR("Rolling motion"));
		}

		private static string OutcomeText(TippingOutcome e_outcome)
		{
			switch(e_outcome)
			{
				case TippingOutcome.Overturned: return GL.STR("outcome overturned");
				case TippingOutcome.ReturnedUpright: return GL.STR("outcome returned");
				case TippingOutcome.StillMoving: return GL.STR("outcome still moving");
				case TippingOutcome.Aborted: return GL.STR("outcome aborted");
				default: return GL.STR("outcome did not start");
			}
		}
		#endregion

		#region Document watching

		private void HookDocument()
		{
			RhinoDoc.ReplaceRhinoObject += OnReplaceObject;
			RhinoDoc.DeleteRhinoObject += OnDocumentChanged;
			RhinoDoc.AddRhinoObject += OnDocumentChanged;
			RhinoDoc.UndeleteRhinoObject += OnDocumentChanged;
			// Name, layer and material changes of listed objects.
			RhinoDoc.ModifyObjectAttributes += OnAttributesChanged;
			// Catches edits that raise no document event.
			RhinoApp.Idle += OnIdleWatch;
			// The viewport selection follows into the list.
			RhinoDoc.SelectObjects += OnSelectionChanged;
			RhinoDoc.DeselectObjects += OnSelectionChanged;
			RhinoDoc.DeselectAllObjects += OnDeselectAll;
		}

		private void UnhookDocument()
		{
			RhinoDoc.ReplaceRhinoObject -= OnReplaceObject;
			RhinoDoc.DeleteRhinoObject -= OnDocumentChanged;
			RhinoDoc.AddRhinoObject -= OnDocumentChanged;
			RhinoDoc.UndeleteRhinoObject -= OnDocumentChanged;
			RhinoDoc.ModifyObjectAttributes -= OnAttributesChanged;
			RhinoApp.Idle -= OnIdleWatch;
			RhinoDoc.SelectObjects -= OnSelectionChanged;
			RhinoDoc.DeselectObjects -= OnSelectionChanged;
			RhinoDoc.DeselectAllObjects -= OnDeselectAll;
		}

		private void OnReplaceObject(object p_sender, RhinoReplaceObjectEventArgs p_args)
		{
			if(_suppressEvents)
				return;
			// The cached mass of whatever was replaced is no longer valid, listed or not.
			_massCache.Forget(p_args.ObjectId);
			if(_targets.Contains(p_args.ObjectId))
				QueueRefresh();
		}

		/// <summary>Name, layer and material changes arrive here. Geometry is not included.</summary>
		private void OnAttributesChanged(object p_sender, RhinoModifyObjectAttributesEventArgs p_args)
		{
			if(_suppressEvents || p_args.RhinoObject == null)
				return;
			if(!_targets.Contains(p_args.RhinoObject.Id))
				return;
			// A material or density set in the attributes may have changed.
			_massCache.Forget(p_args.RhinoObject.Id);
			QueueRefresh();
		}

		private void OnDocumentChanged(object p_sender, RhinoObjectEventArgs p_args)
		{
			if(_suppressEvents)
				return;
			// Only objects in the list matter.
			if(!_targets.Contains(p_args.ObjectId))
				return;
			QueueRefresh();
		}

		/// <summary>Compares each listed object's stamp with the last one seen, and refreshes when one changed.</summary>
		private void OnIdleWatch(object p_sender, EventArgs p_args)
		{
			// A check during a run or while animating would take the moved bodies for user edits.
			if(IsDisposed || _busy || _animator != null)
				return;
			if(_liveUpdate == null || _liveUpdate.Checked != true)
				return;
			// Cheap per idle call, a rebuild behind it is not.
			if(_watchClock.ElapsedMilliseconds < WATCH_INTERVAL_MS)
				return;
			// Restarted before the comparison, so the next check comes 400 ms after this one.
			_watchClock.Restart();

			bool b_changed = false;
			foreach(Guid v_id in _targets)
			{
				RhinoObject v_object = _doc.Objects.FindId(v_id);
				if(v_object == null)
					continue;
				string s_stamp = StampOf(v_object);
				string s_before;
				// A missing stamp counts as a change, so newly listed objects are read once.
				if(!_seenStamp.TryGetValue(v_id, out s_before) || !string.Equals(s_before, s_stamp, StringComparison.Ordinal))
				{
					// The object changed since the last look.
					_massCache.Forget(v_id);
					_seenStamp[v_id] = s_stamp;
					b_changed = true;
				}
			}
			if(b_changed)
				Application.Instance.AsyncInvoke(() => { if(!IsDisposed) Refresh(); });
		}

		private void OnSelectionChanged(object p_sender, RhinoObjectSelectionEventArgs p_args)
		{
			QueueSelectionSync();
		}

		private void OnDeselectAll(object p_sender, RhinoDeselectAllObjectsEventArgs p_args)
		{
			QueueSelectionSync();
		}

		private void QueueSelectionSync()
		{
			if(_selectionSyncQueued || IsDisposed)
				return;
			// Several selection events before the queued call lead to a single sync.
			_selectionSyncQueued = true;
			Application.Instance.AsyncInvoke(() =>
			{
				_selectionSyncQueued = false;
				// The flag is cleared before the check, so an event during a busy phase can queue
				// a new sync.
				if(!IsDisposed && !_busy)
					SyncSelectionFromViewport();
			});
		}

		/// <summary>The density and friction stamps of an object. A change in either can change the readout.</summary>
		private static string StampOf(RhinoObject p_object)
		{
			// The control character separates the two stamps, so the boundary between them is
			// unambiguous.
			return DensityResolver.Stamp(p_object) + "\x2" + FrictionResolver.Stamp(p_object);
		}

		/// <summary>Stamps as of the last analysis, so the watch starts from that state.</summary>
		private void RecordStamps()
		{
			_seenStamp.Clear();
			foreach(Guid v_id in _targets)
			{
				RhinoObject v_object = _doc.Objects.FindId(v_id);
				if(v_object != null)
					_seenStamp[v_id] = StampOf(v_object);
			}
			_watchClock.Restart();
		}

		/// <summary>Batches a refresh into the next idle call, when live update is on.</summary>
		private void QueueRefresh()
		{
			if(_liveUpdate == null || _liveUpdate.Checked != true)
				return;
			// Removed first, so it is queued only once.
			RhinoApp.Idle -= OnIdleRefresh;
			RhinoApp.Idle += OnIdleRefresh;
		}

		private void OnIdleRefresh(object p_sender, EventArgs p_args)
		{
			// Runs once per batch and removes itself.
			RhinoApp.Idle -= OnIdleRefresh;
			if(!IsDisposed)
				Application.Instance.AsyncInvoke(Refresh);
		}
		#endregion

		private static string VerdictText(StabilityVerdict e_verdict)
		{
			switch(e_verdict)
			{
				case StabilityVerdict.Stable: return GL.STR("STABLE");
				case StabilityVerdict.Marginal: return GL.STR("MARGINAL");
				case StabilityVerdict.Unstable: return GL.STR("UNSTABLE");
				case StabilityVerdict.Rolling: return GL.STR("ROLLING");
				case StabilityVerdict.Supported: return GL.STR("SUPPORTED");
				default: return GL.STR("UNDEFINED");
			}
		}

		/// <summary>Each body carries its own verdict marker, so the scene reads at a glance without the report.</summary>
		private BodyDisplay BuildDisplay(BodyResult p_entry)
		{
			BodyDisplay v_display = new BodyDisplay
			{
				CenterOfMass = p_entry.Body.CenterOfMass,
				Projected = p_entry.Stability.ProjectedCenter,
				HullKind = p_entry.Contact.Hull.Kind,
				Verdict = p_entry.Stability.Verdict,
				// A fixed object says so instead of showing a verdict.
				Label = (p_entry.IsFixed ? GL.STR("verdict fixed") : VerdictText(p_entry.Stability.Verdict)) + "  " + p_entry.Body.Mass.ToString("F1") + " g",
				LabelPoint = LabelPointFor(p_entry)
			};

			Plane v_plane = p_entry.Contact.GroundPlane;
			foreach(Point2d v_vertex in p_entry.Contact.Hull.Points)
				v_display.Support.Add(v_plane.PointAt(v_vertex.X, v_vertex.Y));

			TippingEdge v_edge = p_entry.Stability.CriticalEdge;
			if(v_edge != null && v_edge.Start.DistanceTo(v_edge.End) > 0.0)
			{
				v_display.CriticalAxis = new Line(v_edge.Start, v_edge.End);
				v_display.HasAxis = true;
			}
			return v_display;
		}

		/// <summary>Just above the top of the shape, which reads as a caption floating over the build.</summary>
		private Point3d LabelPointFor(BodyResult p_entry)
		{
			BoundingBox v_box = BodyBox(p_entry);
			if(!v_box.IsValid)
				return p_entry.Body.CenterOfMass;
			// Without contact data, the world XY plane is the ground.
			Plane v_plane = p_entry.Contact != null ? p_entry.Contact.GroundPlane : Plane.WorldXY;
			Vector3d v_normal = v_plane.ZAxis;
			Point3d v_center = v_box.Center;
			double f_top = double.NegativeInfinity;
			foreach(Point3d v_corner in v_box.GetCorners())
			{
				// The height of each corner is measured along the ground normal, so a tilted
				// ground plane is handled as well.
				double f_height = (v_corner - v_plane.Origin) * v_normal;
				if(f_height > f_top)
					f_top = f_height;
			}
			double f_center = (v_center - v_plane.Origin) * v_normal;
			// The lift is 8% of the diagonal, at least 1. With a diagonal of 50 the label sits 4
			// units above the highest corner.
			double f_lift = Math.Max(v_box.Diagonal.Length * 0.08, 1.0);
			return v_center + v_normal * (f_top - f_center + f_lift);
		}

		private static void AppendWarnings(StringBuilder p_text, List<string> v_warnings)
		{
			HashSet<string> v_seen = new HashSet<string>();
			foreach(string s_warning in v_warnings)
			{
				// A warning repeated by several bodies is printed once, in the order first seen.
				if(v_seen.Add(s_warning))
					p_text.AppendLine("· " + s_warning);
			}
		}

		private static string HullText(HullKind e_kind)
		{
			switch(e_kind)
			{
				case HullKind.Polygon: return GL.STR("hull Polygon");
				case HullKind.Segment: return GL.STR("hull Segment");
				case HullKind.Point: return GL.STR("hull Point");
				default: return GL.STR("hull Empty");
			}
		}

		private static string ModeText(ForceFailureMode e_mode)
		{
			switch(e_mode)
			{
				case ForceFailureMode.Tip: return GL.STR("mode tip");
				case ForceFailureMode.Slide: return GL.STR("mode slide");
				case ForceFailureMode.Lift: return GL.STR("mode lift");
				default: return GL.STR("mode none");
			}
		}

		private static string Factor(double f_factor)
		{
			return double.IsPositiveInfinity(f_factor) ? "∞" : f_factor.ToString("F2");
		}
		#region Dialog chrome

		protected override void OnLoadComplete(EventArgs p_e)
		{
			base.OnLoadComplete(p_e);
			this.RestorePosition();
		}

		protected override void OnClosing(CancelEventArgs p_e)
		{
			SaveSettings();
			this.SavePosition();
			base.OnClosing(p_e);
		}

		protected override void OnClosed(EventArgs p_e)
		{
			// Stopped before unhooking, so the animation's undo record is closed while the
			// document is still hooked.
			StopAnimation();
			UnhookDocument();
			RhinoApp.Idle -= OnIdleRefresh;
			if(_gripTimer != null)
			{
				_gripTimer.Stop();
				_gripTimer.Elapsed -= OnGripDrag;
				_gripTimer.Dispose();
				_gripTimer = null;
			}
			_conduit.Enabled = false;
			_doc.Views.Redraw();
			// Cleared, so the next ShowForm builds a new dialog.
			_instance = null;
			base.OnClosed(p_e);
		}
		#endregion
	}
}
