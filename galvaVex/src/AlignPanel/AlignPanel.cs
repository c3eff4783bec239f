/*
 * Aligns and distributes the selected Rhino objects along the X, Y or Z axis of either the active
 * viewport's construction plane or the world XY plane, from an Eto panel. The constructor builds
 * the controls, lays them out, subscribes to the document's selection events and then reads the
 * current selection. As a result, the count label and the twelve axis buttons match the selection
 * from the start and after every select or deselect. Each click runs its work through
 * WRP.PerformUndoableAction. Align clicks go through CallAlignAction, which gathers the plane, the
 * selection, the overall box and the list from RCL.ListOfGroupObjects and hands them to a
 * per-button lambda. Distribute clicks go through Distribute, which picks center or gap spacing
 * from the radio list, and every move is made with RCL.MoveObjects along one axis of the chosen
 * plane.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Commands;
using ZensaVan.RhinoCommonLib;
using ZensaVan.Wrapper;
using C = galvaVex.AlignPanel.C;
using GL = galvaVex.AlignPanel.GL;

namespace galvaVex.AlignPanel;

/// <summary>
///     Align Panel Class.
/// </summary>
[System.Runtime.InteropServices.Guid("37aafe87-4536-429d-b4d2-42ffb9a23959")]
public class AlignPanel : Panel
{
    #region members

    /// <summary>
    /// Shows the selection count; its text is rewritten by ApplySelectedCount on every selection
    /// event.
    /// </summary>
    private Label _selectionLbl;

    /// <summary>
    /// Each axis row has a non-clickable ImageView icon followed by four ImageButtons: minimum-side
    /// align, center align, maximum-side align and distribute, each wired to its own handler in
    /// RegisterEvents.
    /// </summary>
    private ImageView _xImage;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _xlBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _xcBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _xrBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _xeBtn;

    private ImageView _yImage;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _ylBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _ycBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _yrBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _yeBtn;

    private ImageView _zImage;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _zlBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _zcBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _zrBtn;
    private ZensaVan.EtoCommonLib.CustomControls.ImageButton _zeBtn;

    private Label _alignToLbl;
    private RadioButtonList _alignToRbl;

    private Label _distributeLbl;
    private RadioButtonList _distributeRbl;

    /// <summary>
    /// Starts at C.BUTTON_SPACING, but InitializeComponents replaces it with a quarter of the
    /// toolbar bitmap width before InitializeLayout reads it, so the call order in the constructor
    /// decides which value the layout gets.
    /// </summary>
    private int _buttonSpacing = C.BUTTON_SPACING;

    /// <summary>
    /// Read from the Guid attribute on the class, so that attribute alone fixes the panel's
    /// identity.
    /// </summary>
    public static Guid PanelId => typeof(AlignPanel).GUID;

    #endregion

    /// <summary>
    /// Components must exist before InitializeLayout places them and before RegisterEvents attaches
    /// click handlers. The final ApplySelectedCount sets the label text and the enabled state,
    /// which would otherwise stay at their defaults until the first selection event.
    /// </summary>
    public AlignPanel(uint n_documentRuntimeSerialNumber)
    {
        // Styling
        Styling();
        // Initialize components.
        InitializeComponents();
        // Initialize layout!
        InitializeLayout();

        // Register events.
        RegisterEvents();
        ApplySelectedCount();
    }

    private void Styling()
    {
    }

    #region initialization

    private void InitializeComponents()
    {
        // Icons are rendered at twice the toolbar bitmap size (bigS) but shown in controls of one
        // bitmap size (s); a 24 by 24 bitmap size gives a 48 by 48 render in a 24 by 24 control.
        Size s = new Size(Toolbar.BitmapSize.Width, Toolbar.BitmapSize.Height);
        Size bigS = new Size(Toolbar.BitmapSize.Width * 2, Toolbar.BitmapSize.Height * 2);
        // Integer division: a bitmap width of 24 gives 6, and a width of 25 also gives 6.
        _buttonSpacing = Toolbar.BitmapSize.Width / 4;
        _selectionLbl = new Label { TextAlignment = TextAlignment.Left };
        
        _xImage = new ImageView { Image = SvgBitmap("galvaVex.EmbeddedResources.x.svg", bigS), Size = s };
        _xlBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.x-left.svg", bigS), Size = s
        };
        _xcBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.x-centers.svg", bigS), Size = s
        };
        _xrBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.x-right.svg", bigS), Size = s
        };
        _xeBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.x-Distribute.svg", bigS), Size = s
        };

        _yImage = new ImageView() { Image = SvgBitmap("galvaVex.EmbeddedResources.y.svg", bigS), Size = s };
        _ylBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.y-left.svg", bigS), Size = s
        };
        _ycBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.y-centers.svg", bigS), Size = s
        };
        _yrBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.y-right.svg", bigS), Size = s
        };
        _yeBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.y-Distribute.svg", bigS), Size = s
        };

        _zImage = new ImageView() { Image = SvgBitmap("galvaVex.EmbeddedResources.z.svg", bigS), Size = s };
        _zlBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.z-bottom.svg", bigS), Size = s
        };
        _zcBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.z-centers.svg", bigS), Size = s
        };
        _zrBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.z-top.svg", bigS), Size = s
        };
        _zeBtn = new ZensaVan.EtoCommonLib.CustomControls.ImageButton
        {
            Image = SvgBitmap("galvaVex.EmbeddedResources.z-Distribute.svg", bigS), Size = s
        };

        _alignToLbl = new()
        {
            Text = GL.L.STR("Align To : "),
        };
        // SelectedIndex 0 makes the construction plane the default frame. GetSeletedPlane compares
        // against the Key "cplane" set here, so the key and that string must stay in step.
        _alignToRbl = new()
        {
            Items =
            {
                new ListItem{Text=GL.L.STR("CPlane "), Key="cplane"},
                new ListItem{Text=GL.L.STR("World"), Key="world"}
            },
            SelectedIndex = 0,
            Orientation = Orientation.Horizontal,
        }; 
        _distributeLbl = new()
        {
            Text = GL.L.STR("Distribute : "),
        };
        // SelectedKey must match a case in Distribute, which returns without moving anything for
        // any other key.
        _distributeRbl = new()
        {
            Items =
            {
                new ListItem{Text=GL.L.STR("Center"), Key="center"},
                new ListItem{Text=GL.L.STR("Gap"), Key="gap"},
            },
            Orientation = Orientation.Horizontal,
            Spacing = new (5,15),
            SelectedKey = "center"
        };
    }

    private void InitializeLayout()
    {
        // The vertical sections below stack top to bottom; each section holding only AddRow(null)
        // adds blank vertical space sized by its padding.
        DynamicLayout layout = new DynamicLayout()
        {
            DefaultPadding = 3,
            DefaultSpacing = new(5,0),
        };

        layout.BeginVertical(new(9));
        // The null at each end of a row takes the spare width, keeping the controls in the middle
        // centered.
        layout.AddSeparateRow(
            null,
            _selectionLbl,
            null);
        layout.EndVertical();

        layout.BeginVertical(new(4));
        layout.AddRow(null);
        layout.EndVertical();

        // Holds the three axis rows, spaced by _buttonSpacing in both directions with a right
        // padding of 4. The two false arguments keep this block from scaling horizontally or
        // vertically.
        layout.BeginVertical(new(0,0,4,0), new(_buttonSpacing, _buttonSpacing), false, false);
        layout.AddRow(
            null,
            _xImage,
            _xlBtn,
            _xcBtn,
            _xrBtn,
            _xeBtn,
            null);

        layout.AddRow(
            null,
            _yImage,
            _ylBtn,
            _ycBtn,
            _yrBtn,
            _yeBtn,
            null);

        layout.AddRow(
            null,
            _zImage,
            _zlBtn,
            _zcBtn,
            _zrBtn,
            _zeBtn,
            null);
        layout.EndVertical();

        layout.BeginVertical(new(6));
        layout.AddRow(null);
        layout.EndVertical();

        layout.BeginVertical(new(3));
        layout.AddRow(
            null,
            _alignToLbl,
            _alignToRbl,
            null
            );
        layout.AddRow(
            null,
            _distributeLbl,
            _distributeRbl,
            null
            );
        layout.EndVertical();

        layout.BeginVertical(new(C.RADIO_PADDING));
        layout.AddRow(null);
        layout.EndVertical();
        
        Content = layout;
    }

    #endregion
    #region event handling

    private void RegisterEvents()
    {
        // These are static RhinoDoc events, so the handlers fire on selection changes in any open
        // document, not only the one whose serial number reached the constructor.
        RhinoDoc.SelectObjects += OnSelectObjects;
        RhinoDoc.DeselectObjects += OnDeselectObjects;
        RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;

        _xlBtn.Click += OnXL_Button_Clicked;
        _xcBtn.Click += OnXC_Button_Clicked;
        _xrBtn.Click += OnXR_Button_Clicked;
        _xeBtn.Click += OnXE_Button_Clicked;
        
        _ylBtn.Click += OnYL_Button_Clicked;
        _ycBtn.Click += OnYC_Button_Clicked;
        _yrBtn.Click += OnYR_Button_Clicked;
        _yeBtn.Click += OnYE_Button_Clicked;
        
        _zlBtn.Click += OnZL_Button_Clicked;
        _zcBtn.Click += OnZC_Button_Clicked;
        _zrBtn.Click += OnZR_Button_Clicked;
        _zeBtn.Click += OnZE_Button_Clicked;
    }

    #endregion

    /// <summary>
    /// Switches the three axis icons and all twelve buttons together through one chained
    /// assignment, so they can never disagree.
    /// </summary>
    private void EnableAlignButtons(bool b_enable)
    {
        _xImage.Enabled = _xlBtn.Enabled = _xcBtn.Enabled = _xrBtn.Enabled = _xeBtn.Enabled 
                        = _yImage.Enabled = _ylBtn.Enabled = _ycBtn.Enabled = _yrBtn.Enabled = _yeBtn.Enabled 
                        = _zImage.Enabled = _zlBtn.Enabled = _zcBtn.Enabled = _zrBtn.Enabled = _zeBtn.Enabled = b_enable;
    }

    /// <summary>
    /// Runs from the constructor and from every selection handler. With 0 or 1 object selected, the
    /// singular label is shown and the buttons are disabled. From 2 up, the plural label is shown
    /// and the buttons are enabled.
    /// </summary>
    public void ApplySelectedCount()
    {
        int n_selectedCount = RCL.GetSelectedObjectsCnt(false, false);

        if(n_selectedCount <= 1)
        {
            _selectionLbl.Text = $"{GL.L.STR("{0} object selected                      ", n_selectedCount)}";
            EnableAlignButtons(false);
            return;
        }

        _selectionLbl.Text = $"{GL.L.STR("{0} objects selected                     ", n_selectedCount)}";
        EnableAlignButtons(true);
    }

    /// <param name="s_resourceName">
    ///     <para>The full name needs to contain the namespace.</para>
    ///     <para>So, the full name format is [namespace].[directory1].[directory2]...[directoryN].[file]</para>
    ///     <para>e.g.) galvaVex.EmbeddedResources.x.svg</para>
    /// </param>
    private static Bitmap SvgBitmap(string s_resourceName, Size p_size) =>
        ImageResources.CreateEtoBitmap(s_resourceName
                                      , Assembly.GetExecutingAssembly()
                                      , p_size.Width
                                      , p_size.Height
                                      , HostUtils.RunningInDarkMode);

    /// <summary>
    /// Any key other than "cplane" falls back to Plane.WorldXY. The construction plane is read on
    /// each call from the active view of RhinoDoc.ActiveDoc, so switching viewports between clicks
    /// changes the frame used.
    /// </summary>
    public Plane GetSeletedPlane()
    {
        if (_alignToRbl.SelectedKey == "cplane")
            return RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane();
        else
            return Plane.WorldXY;
    }

    /// <summary>
    /// The plane is read once. The overall box bbxAll and every per-group box inside fn_action come
    /// from RCL.BoundingBox with that same plane, so their corners can be compared coordinate by
    /// coordinate.
    /// </summary>
    public void CallAlignAction(Action<Plane, List<List<RhinoObject>>, BoundingBox> fn_action)
    {
        var plane = GetSeletedPlane();
        var objs = RCL.GetSelectedObjects(false, false);
        var bbxAll = RCL.BoundingBox(objs, plane);
        var listOfGrpObjs = RCL.ListOfGroupObjects(objs);

        fn_action(plane, listOfGrpObjs, bbxAll);
        RhinoApp.SetFocusToMainWindow();
    }

    /// <summary>
    /// Each mode runs inside its own WRP.PerformUndoableAction with an axis-specific label. That
    /// call is itself made from inside the clicked handler's WRP.PerformUndoableAction.
    /// </summary>
    private void Distribute(List<RhinoObject> p_objs, char c_direction)
    {
        // Only upper-case 'X', 'Y' or 'Z' pass; any other character returns before anything is
        // measured or moved.
        if( !"XYZ".Contains(c_direction)) return;
        
        switch(_distributeRbl.SelectedKey)
        {
            case "center":
            WRP.PerformUndoableAction(GL.L.STR("Center-Distribute evenly along {0}-Axis", c_direction),
                                      () => Distribute_CenterMode(p_objs, c_direction));
            break;
            
            case "gap":
            WRP.PerformUndoableAction(GL.L.STR("Gap-Distribute evenly along {0}-Axis", c_direction),
                                      () => Distribute_GapMode(p_objs, c_direction));
            break;
            
            default: return;
        }
    }

    /// <summary>
    /// Sorts the groups by their center on the chosen axis, keeps the first and last in place and
    /// moves each group in between so the centers are evenly spaced. For centers 0, 3 and 10, the
    /// interval is (10 − 0) / 2 = 5, so the middle group's target is 5 and it moves by 5 − 3 = 2
    /// along the axis.
    /// </summary>
    private void Distribute_CenterMode(List<RhinoObject> p_objs, char c_direction)
    {
        var plane = GetSeletedPlane();
        // Each entry of listOfGrpObjs is measured with one box and moved as one unit.
        List<List<RhinoObject>> listOfGrpObjs = RCL.ListOfGroupObjects(p_objs);
        List<double> listOfMidPt = new();
        foreach(var objs in listOfGrpObjs)
        {
            var bbx = RCL.BoundingBox(objs, plane);
            double d_locPt = 0;
            // GetCorners puts the box minimum at index 0, and indices 1, 3 and 4 differ from it
            // only in X, Y and Z respectively. Each branch therefore takes half the extent on that
            // axis plus the minimum, which is the box center on that axis.
            if (c_direction == 'X') d_locPt = (bbx.GetCorners()[1].X - bbx.GetCorners()[0].X)/2 + bbx.GetCorners()[0].X;
            else if (c_direction == 'Y') d_locPt = (bbx.GetCorners()[3].Y - bbx.GetCorners()[0].Y)/2 + bbx.GetCorners()[0].Y;
            else d_locPt = (bbx.GetCorners()[4].Z - bbx.GetCorners()[0].Z)/2 + bbx.GetCorners()[0].Z;
            listOfMidPt.Add(d_locPt);
        }
        // The groups are reordered against the still-unsorted midpoints; sorting listOfMidPt in
        // place first would break the pairing between each group and its midpoint.
        listOfGrpObjs = Enumerable.Zip(listOfGrpObjs, listOfMidPt, (obj, loc) => new { obj, loc })
                                  .OrderBy(pair => pair.loc)
                                  .ToList()
                                  .Select(pair => pair.obj)
                                  .ToList();
        listOfMidPt.Sort();
        
        // With no groups, indexing [0] throws ArgumentOutOfRangeException.
        var distBedrock = listOfMidPt[0];
        // With a single group this is 0 / 0, which is NaN for doubles, but the loop below then
        // runs no times and nothing moves; with two groups the loop also runs no times.
        var distInterval = (listOfMidPt[^1] - distBedrock)/(listOfMidPt.Count - 1);
        
        // The first and last groups are skipped and act as fixed anchors for the span.
        for(int i=1; i<listOfGrpObjs.Count - 1; i++)
        {
            var objs = listOfGrpObjs[i];
            var bbx = RCL.BoundingBox(objs, plane);
            double d_objPtVal = 0;
            Vector3d pt;
            if(c_direction == 'X'){
                // The move vector is a unit vector along the selected plane's axis, the same
                // frame in which the box is measured.
                pt = plane.XAxis;
                d_objPtVal = ((bbx.GetCorners()[1].X - bbx.GetCorners()[0].X)/2 + bbx.GetCorners()[0].X);
            }
            else if (c_direction == 'Y'){
                pt = plane.YAxis;
                d_objPtVal = ((bbx.GetCorners()[3].Y - bbx.GetCorners()[0].Y)/2 + bbx.GetCorners()[0].Y);
            }
            else{
                pt = plane.ZAxis;
                d_objPtVal = ((bbx.GetCorners()[4].Z - bbx.GetCorners()[0].Z)/2 + bbx.GetCorners()[0].Z);
            }
            var targetTranslateVal = distBedrock + distInterval*i;
            // The axis vector is scaled by a signed difference, so a target below the current
            // center moves the group in the negative axis direction.
            pt *= (targetTranslateVal - d_objPtVal);
            RCL.MoveObjects(objs, pt);
        }
    }

    /// <summary>
    /// Works like the center mode, but spaces the groups so the empty gaps between neighbouring
    /// boxes on the axis are equal, with the first and last groups kept in place. Each box's length
    /// on the axis is stored alongside its center and reordered with it.
    /// </summary>
    private void Distribute_GapMode(List<RhinoObject> p_objs, char c_direction)
    {
        var plane = GetSeletedPlane();
        List<List<RhinoObject>> listOfGrpObjs = RCL.ListOfGroupObjects(p_objs);
        List<double> listOfMidPt = new(), listOfLength = new();
        foreach(var objs in listOfGrpObjs)
        {
            var bbx = RCL.BoundingBox(objs, plane);
            double d_locPt = 0;
            double d_objLength = 0;
            if (c_direction == 'X')
            {
                d_objLength = bbx.GetCorners()[1].X - bbx.GetCorners()[0].X;
                d_locPt = (d_objLength)/2 + bbx.GetCorners()[0].X;
            }
            else if (c_direction == 'Y')
            {
                d_objLength = bbx.GetCorners()[3].Y - bbx.GetCorners()[0].Y;
                d_locPt = (d_objLength)/2 + bbx.GetCorners()[0].Y;
            }
            else
            {
                d_objLength = bbx.GetCorners()[4].Z - bbx.GetCorners()[0].Z;
                d_locPt = (d_objLength)/2 + bbx.GetCorners()[0].Z;
            }
            listOfLength.Add(d_objLength);
            listOfMidPt.Add(d_locPt);
        }
        listOfGrpObjs = Enumerable.Zip(listOfGrpObjs, listOfMidPt, (obj, loc) => new { obj, loc })
                                  .OrderBy(pair => pair.loc)
                                  .ToList()
                                  .Select(pair => pair.obj)
                                  .ToList();
        // The lengths are also zipped against the still-unsorted listOfMidPt, which is why
        // listOfMidPt is sorted only after both reorders.
        listOfLength = Enumerable.Zip(listOfLength, listOfMidPt, (width, loc) => new { width, loc })
                                 .OrderBy(pair => pair.loc)
                                 .ToList()
                                 .Select(pair => pair.width)
                                 .ToList();
        listOfMidPt.Sort();
        
        var distBedrock = listOfMidPt[0];
        var distCeiling = listOfMidPt[^1];
        var startOffset = listOfLength[0];
        var endOffset = listOfLength[^1];
        var sumOfLength = listOfLength.Sum();
        // The span between the outer centers equals the interior lengths, plus half of each end
        // length, plus (n − 1) gaps, and this rearranges that for the gap. For lengths 2, 4, 2
        // with centers 0, 3, 10: 8 − (2 + 2) / 2 = 6, and (10 − 0 − 6) / 2 = 2.
        var gapInterval = (distCeiling - distBedrock - (sumOfLength - (startOffset+endOffset)/2)) / (listOfMidPt.Count - 1);

        // Starts at the first group's center, which is never moved.
        var nextStartPointVal = distBedrock;
        for(int i=1; i<listOfGrpObjs.Count - 1; i++)
        {
            var objs = listOfGrpObjs[i];
            var bbx = RCL.BoundingBox(objs, plane);
            double d_objPtVal = 0;
            Vector3d pt;
            if(c_direction == 'X'){
                pt = plane.XAxis;
                d_objPtVal = ((bbx.GetCorners()[1].X - bbx.GetCorners()[0].X)/2 + bbx.GetCorners()[0].X);
            }
            else if (c_direction == 'Y'){
                pt = plane.YAxis;
                d_objPtVal = ((bbx.GetCorners()[3].Y - bbx.GetCorners()[0].Y)/2 + bbx.GetCorners()[0].Y);
            }
            else{
                pt = plane.ZAxis;
                d_objPtVal = ((bbx.GetCorners()[4].Z - bbx.GetCorners()[0].Z)/2 + bbx.GetCorners()[0].Z);
            }
            // Steps from the previous group's center by half its length, one gap and half this
            // group's length. In the example, 0 + 1 + 2 + 2 = 5, so the middle group moves by 2
            // and spans 3 to 7, leaving gaps of 2 to the end boxes at −1 to 1 and 9 to 11.
            var targetTranslateVal = nextStartPointVal + listOfLength[i-1]/2 + gapInterval + listOfLength[i]/2;
            pt *= (targetTranslateVal - d_objPtVal);
            RCL.MoveObjects(objs, pt);
            // The next step starts from this group's new center, not its old one, so the gaps
            // chain outward from the first group.
            nextStartPointVal = targetTranslateVal;
        }
    }

    #region event handlers

    /// <summary>
    /// On RhinoDoc SelectObjects events.
    /// </summary>
    private void OnSelectObjects(object p_sender, RhinoObjectSelectionEventArgs p_e)
    {
        ApplySelectedCount();
    }

    /// <summary>
    /// On RhinoDoc DeselectObjects events.
    /// </summary>
    private void OnDeselectObjects(object p_sender, RhinoObjectSelectionEventArgs p_e)
    {
        ApplySelectedCount();
    }

    /// <summary>
    /// On DeselectAllObjects events.
    /// </summary>
    private void OnDeselectAllObjects(object p_sender, RhinoDeselectAllObjectsEventArgs p_e)
    {
        ApplySelectedCount();
    }
    
    /// <summary>
    /// Each align handler measures every group's box and takes one component of the vector that
    /// RCL.VectorCreate builds from a corner of bbxAll and the same corner of the group box. It
    /// then moves the group along the matching plane axis by that amount only.
    /// </summary>
    private void OnXL_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Left along X-axis"),
                                  () => CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corner 0 holds the box minimum, so the minimum X of the whole selection is
                // compared with the group's minimum X; a group already at the overall minimum gets
                // a zero-length move.
                var pt = RCL.VectorCreate(bbxAll.GetCorners()[0], bbx.GetCorners()[0]);
                var axisX = plane.XAxis * pt.X;
                RCL.MoveObjects(objs, axisX);
            }
        }));
    }
    
    private void OnXC_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Center along X-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corners 0 and 1 differ only in X, so their midpoint carries the box's X center,
                // for both the overall box and the group box.
                var pt = RCL.VectorCreate(
                    (bbxAll.GetCorners()[0] + bbxAll.GetCorners()[1])/2,
                    (bbx.GetCorners()[0] + bbx.GetCorners()[1])/2);
                var axisX = plane.XAxis * pt.X;
                RCL.MoveObjects(objs, axisX);
            }
        }));
    }
    
    private void OnXR_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Right along X-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corner 1 carries the box's maximum X, so the right edges are compared.
                var pt = RCL.VectorCreate(bbxAll.GetCorners()[1], bbx.GetCorners()[1]);
                var axisX = plane.XAxis * pt.X;
                RCL.MoveObjects(objs, axisX);
            }
        }));
    }
    
    /// <summary>
    /// Distribute reads the selection itself rather than going through CallAlignAction, and each
    /// mode builds its own groups and plane.
    /// </summary>
    private void OnXE_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Distribute evenly along X-axis"),
                                  () =>
        {
            var objs = RCL.GetSelectedObjects(false, false);
            Distribute(objs, 'X');
            RhinoApp.SetFocusToMainWindow();
        });
    }
    
    private void OnYL_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Left along Y-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Same scheme as the X handlers, using the Y component and plane.YAxis; corner 0
                // holds the minimum Y.
                var pt = RCL.VectorCreate(bbxAll.GetCorners()[0], bbx.GetCorners()[0]);
                var axisY = plane.YAxis * pt.Y;
                RCL.MoveObjects(objs, axisY);
            }
        }));
    }
    
    private void OnYC_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Center along Y-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corners 0 and 3 differ only in Y, so their midpoint carries the Y center.
                var pt = RCL.VectorCreate(
                    (bbxAll.GetCorners()[0] + bbxAll.GetCorners()[3])/2,
                    (bbx.GetCorners()[0] + bbx.GetCorners()[3])/2);
                var axisY = plane.YAxis * pt.Y;
                RCL.MoveObjects(objs, axisY);
            }
        }));
    }
    
    private void OnYR_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Right along Y-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corner 3 carries the maximum Y, so the far Y edges are compared.
                var pt = RCL.VectorCreate(bbxAll.GetCorners()[3], bbx.GetCorners()[3]);
                var axisY = plane.YAxis * pt.Y;
                RCL.MoveObjects(objs, axisY);
            }
        }));
    }
    
    private void OnYE_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Distribute evenly along Y-axis"),
                                  () =>
        {
            var objs = RCL.GetSelectedObjects(false, false);
            Distribute(objs, 'Y');
            RhinoApp.SetFocusToMainWindow();
        });
    }
    
    private void OnZL_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Left along Z-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // For Z, this button shows the z-bottom icon and compares corner 0, the minimum Z.
                var pt = RCL.VectorCreate(bbxAll.GetCorners()[0], bbx.GetCorners()[0]);
                var axisZ = plane.ZAxis * pt.Z;
                RCL.MoveObjects(objs, axisZ);
            }
        }));
    }
    
    private void OnZC_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Center along Z-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corners 0 and 4 differ only in Z, so their midpoint carries the Z center.
                var pt = RCL.VectorCreate(
                    (bbxAll.GetCorners()[0] + bbxAll.GetCorners()[4])/2,
                    (bbx.GetCorners()[0] + bbx.GetCorners()[4])/2);
                var axisZ = plane.ZAxis * pt.Z;
                RCL.MoveObjects(objs, axisZ);
            }
        }));
    }
    
    private void OnZR_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Align Right along Z-axis"),
                                  ()=> CallAlignAction((plane, listOfGrpObjs, bbxAll) =>
        {
            foreach(var objs in listOfGrpObjs)
            {
                var bbx = RCL.BoundingBox(objs, plane);
                // Corner 4 carries the maximum Z, matching the z-top icon on this button.
                var pt = RCL.VectorCreate(bbxAll.GetCorners()[4], bbx.GetCorners()[4]);
                var axisZ = plane.ZAxis * pt.Z;
                RCL.MoveObjects(objs, axisZ);
            }
        }));
    }
    
    /// <summary>
    /// Follows the same path as the X and Y distribute handlers; 'Z' makes each mode measure the Z
    /// extent and move along plane.ZAxis.
    /// </summary>
    private void OnZE_Button_Clicked(object p_sender, EventArgs p_e)
    {
        WRP.PerformUndoableAction(GL.L.STR("Distribute evenly along Z-axis"),
                                  () =>
        {
            var objs = RCL.GetSelectedObjects(false, false);
            Distribute(objs, 'Z');
            RhinoApp.SetFocusToMainWindow();
        });
    }

    #endregion
}
