using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Commands;
using ZensaVan.Localization;
using System.Drawing;

namespace ZensaVan.RhinoCommonLib
{
    /// <summary>
    /// Provides a collection of common utility methods for working with Rhino geometry and objects.
    /// </summary>
    public static class RCL
    {
        /// <summary>
        /// One localizer shared by every method of this class; the static constructor fills it
        /// before any member runs.
        /// </summary>
        private static readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Registration runs in the static constructor, so the message used by
        /// CheckGalvaVexAndLog exists before its first lookup.
        /// </summary>
        static RCL() => RegisterLocalization();

        private static void RegisterLocalization()
        {
            // The first argument is only the lookup key passed to L.STR; each tuple pairs a
            // culture name with its text. A culture without an entry falls back to the en-US text.
            L.RegSTR("galvaVex is not working on evaluation version.",
                ("en-US", "galvaVex does not work in the evaluation version."),
                ("ko-KR", "galvaVex은 평가판에서 동작하지 않습니다."),
                ("ja-JP", "galvaVexは評価版では動作しません。"),
                ("zh-CN", "galvaVex 无法在评估版中运行。"),
                ("zh-TW", "galvaVex 無法在評估版中執行。"),
                ("fr-FR", "galvaVex ne fonctionne pas dans la version d'évaluation."),
                ("de-DE", "galvaVex funktioniert nicht in der Testversion."),
                ("it-IT", "galvaVex non funziona nella versione di valutazione."),
                ("es-ES", "galvaVex no funciona en la versión de evaluación."),
                ("cs-CZ", "galvaVex ve zkušební verzi nefunguje."),
                ("pl-PL", "galvaVex nie działa w wersji testowej."),
                ("pt-PT", "O galvaVex não funciona na versão de avaliação."),
                ("pt-BR", "O galvaVex não funciona na versão de avaliação."),
                ("ru-RU", "galvaVex не работает в ознакомительной версии.")
                );
        }
        #region Vector

        /// <summary>
        /// Calculates the vector between two points.
        /// </summary>
        /// <param name="p_to">The end point.</param>
        /// <param name="p_from">The starting point.</param>
        /// <returns>The vector between the two points.</returns>
        public static Vector3d VectorCreate(Point3d p_to, Point3d p_from)
        {
            // Order matters: the result points from p_from to p_to, e.g. (3,4,0) minus (1,1,0)
            // gives (2,3,0).
            return p_to - p_from;
        }

        #endregion

        #region Move

        /// <summary>
        /// Moves the given Rhino object by the specified vector.
        /// </summary>
        /// <param name="p_obj">The Rhino object.</param>
        /// <param name="p_vec">The move vector.</param>
        /// <returns>The moved Rhino object.</returns>
        public static RhinoObject MoveObject(RhinoObject p_obj, Vector3d p_vec)
        {
            // An empty result list gives null here.
            var objs = MoveObjects(new List<RhinoObject>() { p_obj }, p_vec);
            return objs.FirstOrDefault();
        }

        /// <summary>
        /// Moves the given Rhino objects by the specified vector.
        /// </summary>
        /// <param name="p_objs">The Rhino objects.</param>
        /// <param name="p_vec">The move vector.</param>
        /// <returns>The list of moved Rhino objects.</returns>
        public static List<RhinoObject> MoveObjects(List<RhinoObject> p_objs, Vector3d p_vec)
        {
            // An invalid vector becomes a zero translation, so the objects still go through
            // TransformObjects instead of being rejected.
            var transform = Transform.Translation(p_vec.IsValid ? p_vec : Vector3d.Zero);
            return TransformObjects(p_objs, transform);
        }

        #endregion

        #region Group

        /// <summary>
        /// Returns a bounding box that encompasses the geometry of the specified Rhino objects.
        /// </summary>
        /// <param name="p_objs">The Rhino objects.</param>
        /// <param name="p_plane">The plane to calculate the bounding box.</param>
        /// <returns>The bounding box.</returns>
        public static BoundingBox BoundingBox(List<RhinoObject> p_objs, Plane p_plane)
        {
            // Starting from Empty lets Union take the first box as it is; with no objects the
            // result stays Empty.
            var box = Rhino.Geometry.BoundingBox.Empty;
            foreach (var obj in p_objs)
            {
                // Each box is computed in p_plane coordinates, so the union is aligned to that
                // plane, not to the world axes.
                box.Union(obj.Geometry.GetBoundingBox(p_plane));
            }
            return box;
        }

        /// <summary>
        /// Retrieves the name of the top-level group that contains the specified Rhino object.
        /// </summary>
        /// <param name="p_obj">The Rhino object.</param>
        /// <returns>The name of the top-level group, or an empty string if the object is not part of any group.</returns>
        public static string TopGroupName(RhinoObject p_obj)
        {
            // The object is looked up again by Id in the active document; one not found there
            // gives "".
            var findObj = RhinoDoc.ActiveDoc.Objects.FindId(p_obj.Id);
            if (findObj == null) return "";

            // GetGroupList returns null for an object that is in no group.
            var grp = findObj.GetGroupList();
            if (grp is null) return "";

            // Of all groups holding the object, the one with the highest index is taken as the top
            // group.
            var grpIndex = grp.Max();
            return RhinoDoc.ActiveDoc.Groups.FindIndex(grpIndex).Name;
        }

        /// <summary>
        /// Returns a list of Rhino objects that belong to the specified group.
        /// </summary>
        /// <param name="s_grpName">The name of the group.</param>
        /// <returns>The list of Rhino objects.</returns>
        public static List<RhinoObject> GroupObjects(string s_grpName)
        {
            var group = RhinoDoc.ActiveDoc.Groups.FindName(s_grpName);
            // No group of that name gives an empty list, not null.
            if (group == null) return new List<RhinoObject>();

            return RhinoDoc.ActiveDoc.Groups.GroupMembers(group.Index).ToList();
        }

        /// <summary>
        /// Returns a list of lists containing Rhino objects, where each sublist represents a group of objects.
        /// </summary>
        /// <param name="p_objs">The list of RhinoObjects</param>
        /// <returns>A list of lists containing Rhino objects.</returns>
        public static List<List<RhinoObject>> ListOfGroupObjects(List<RhinoObject> p_objs)
        {
            var grpObjs = new List<List<RhinoObject>>();
            // A set, so that several objects sharing one top group produce a single sublist for
            // it.
            var grpNames = new HashSet<string>();

            foreach (var obj in p_objs)
            {
                // Ungrouped objects get one sublist each, in input order; the group sublists are
                // appended after all of them.
                var grpName = RCL.TopGroupName(obj);
                if (!string.IsNullOrEmpty(grpName))
                {
                    grpNames.Add(grpName);
                }
                else
                {
                    grpObjs.Add(new List<RhinoObject> { obj });
                }
            }

            foreach (var grpName in grpNames)
            {
                // The sublist holds every member of the group in the document, including members
                // that were not in p_objs.
                grpObjs.Add(RCL.GroupObjects(grpName));
            }

            return grpObjs;
        }

        #endregion

        #region Object

        /// <summary>
        /// Applies a transformation to the specified list of Rhino objects.
        /// </summary>
        /// <param name="p_objs">The Rhino objects.</param>
        /// <param name="p_transform">The Transformation.</param>
        /// <param name="b_copy">Whether to copy objects during transformation.</param>
        /// <returns>The list of transformed objects.</returns>
        public static List<RhinoObject> TransformObjects(List<RhinoObject> p_objs, Transform p_transform, bool b_copy = false)
        {
            // An invalid transform becomes the identity, so the objects are still processed:
            // replaced unchanged, or duplicated in place when b_copy is true.
            p_transform = p_transform.IsValid ? p_transform : Transform.Identity;

            var newObjs = new List<RhinoObject>();
            foreach (var obj in p_objs)
            {
                // Objects earlier in the list have already been transformed when null is returned
                // here.
                if (obj.Id == Guid.Empty)
                {
                    RhinoApp.WriteLine("Error: Invalid object id.");
                    return null;
                }

                // The third argument deletes the original: true replaces the object, false keeps
                // it and adds a transformed copy. Guid.Empty means the transform failed, and that
                // object is left out of the result.
                var newId = RhinoDoc.ActiveDoc.Objects.Transform(obj.Id, p_transform, !b_copy);
                if (newId != Guid.Empty)
                {
                    newObjs.Add(RhinoDoc.ActiveDoc.Objects.FindId(newId));
                }
            }

            // The redraw happens only when at least one object was transformed.
            if (newObjs.Count > 0)
            {
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            return newObjs;
        }

        /// <summary>
        /// Retrieves a list of RhinoObjects that are currently selected in the active Rhino document.
        /// </summary>
        /// <param name="b_includeLights">Whether to include light objects in the returned list.</param>
        /// <param name="b_includeGrips">Whether to include grip objects in the returned list.</param>
        /// <returns> The list of Rhino objects.</returns>
        public static List<RhinoObject> GetSelectedObjects(bool b_includeLights = false, bool b_includeGrips = false)
        {
            return RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(b_includeLights, b_includeGrips).ToList();
        }

        /// <summary>
        /// Gets the count of objects that are currently selected in the active Rhino document.
        /// </summary>
        /// <param name="b_includeLights">Whether to include light objects in the count.</param>
        /// <param name="b_includeGrips">Whether to include grip objects in the count.</param>
        /// <returns>The count.</returns>
        public static int GetSelectedObjectsCnt(bool b_includeLights = false, bool b_includeGrips = false)
        {
            return RCL.GetSelectedObjects(b_includeLights, b_includeGrips).Count;
        }

        /// <summary>
        /// Adds geometry to the Rhino document and retrieves the resulting RhinoObject.
        /// </summary>
        /// <param name="p_geometry">The geometry to be added.</param>
        /// <param name="p_attributes">The ObjectAttributes of the geometry.</param>
        /// <returns>The RhinoObject.</returns>
        public static RhinoObject AddGeometry(GeometryBase p_geometry, ObjectAttributes p_attributes)
        {
            var id = RhinoDoc.ActiveDoc.Objects.Add(p_geometry, p_attributes);
            return RhinoDoc.ActiveDoc.Objects.Find(id);
        }

        /// <summary>
        /// Deletes a list of RhinoObjects from the Rhino document.
        /// </summary>
        /// <typeparam name="T">The type of RhinoObject.</typeparam>
        /// <param name="p_objects">The list of RhinoObjects to be deleted.</param>
        /// <returns>The number of deleted objects.</returns>
        public static int DeleteObjects<T>(List<T> p_objects) where T : RhinoObject
        {
            int nObject = 0;
            foreach (var obj in p_objects)
            {
                // The second argument makes the delete quiet; only deletes that return true are
                // counted.
                if (RhinoDoc.ActiveDoc.Objects.Delete(obj, true))
                {
                    nObject++;
                }
            }
            return nObject;
        }

        /// <summary>
        /// Redraws all viewports in the active RhinoDoc and waits for the redraw process to complete.
        /// </summary>
        public static void RedrawAllViews()
        {
            var views = RhinoDoc.ActiveDoc.Views;
            // The state is saved and restored, so a caller that turned redraw off keeps it off
            // after this call.
            var currentRedrawState = views.RedrawEnabled;

            views.RedrawEnabled = true;
            views.Redraw();
            // Waiting lets pending messages be processed so the redraw finishes before the old
            // state comes back.
            RhinoApp.Wait();

            views.RedrawEnabled = currentRedrawState;
        }

        /// <summary>
        /// Retrieves or sets the absolute tolerance value for the current Rhino document.
        /// </summary>
        /// <param name="f_tolerance">The new absolute tolerance value to set.</param>
        /// <param name="b_modelUnits">A boolean flag indicating whether to use model units (default) or page units.</param>
        /// <returns>The current absolute tolerance value.</returns>
        public static double UnitAbsoluteTolerance(double? f_tolerance = null, bool b_modelUnits = true)
        {
            var doc = RhinoDoc.ActiveDoc;
            // Read before any change: the return value is always the previous tolerance, so a
            // caller can restore it by passing it back.
            double currentTolerance = b_modelUnits ? doc.ModelAbsoluteTolerance : doc.PageAbsoluteTolerance;

            if (f_tolerance != null)
            {
                if (b_modelUnits)
                {
                    doc.ModelAbsoluteTolerance = f_tolerance.Value;
                    return currentTolerance;
                }

                doc.PageAbsoluteTolerance = f_tolerance.Value;
            }
            return currentTolerance;
        }

        /// <summary>
        /// Sets the color of a collection of objects.
        /// </summary>
        /// <param name="p_objs">The objects.</param>
        /// <param name="p_color">The color.</param>
        /// <returns>A boolean indicating the result of the process.</returns>
        public static bool SetObjectsColor(List<RhinoObject> p_objs, Color p_color)
        {
            // An empty list returns false with no redraw; otherwise the result is true whatever
            // each ModifyAttributes call returned.
            if (p_objs.Count == 0) return false;

            foreach (var obj in p_objs)
            {
                var att = obj.Attributes;
                att.ObjectColor = p_color;
                // Without ColorFromObject the object colour is not used for display; the colour
                // comes from its source, such as the layer.
                att.ColorSource = ObjectColorSource.ColorFromObject;
                RhinoDoc.ActiveDoc.Objects.ModifyAttributes(obj, att, true);
            }

            RhinoDoc.ActiveDoc.Views.Redraw();
            return true;
        }

        #endregion

        #region Get, Input

        #region RhinoGet

        /// <summary>
        /// Gets a collection of Rhino objects.
        /// </summary>
        /// <typeparam name="T">The type of Rhino object.</typeparam>
        /// <param name="s_message">The prompt message.</param>
        /// <param name="p_filter">The filter to limit the types of object.</param>
        /// <param name="b_group">A boolean indicating whether groups should be selectable.</param>
        /// <param name="b_preSelect">A boolean indicating whether to include pre-selected objects.</param>
        /// <param name="b_select">A boolean indicating whether the selected objects should remain selected after the operation.</param>
        /// <returns>The list of objects.</returns>
        public static List<T> Input_GetObjects<T>(
            string s_message = null,
            ObjectType p_filter = ObjectType.None,
            bool b_group = true,
            bool b_preSelect = false,
            bool b_select = false
            ) where T : RhinoObject
        {
            if (!b_preSelect)
            {
                // Clears any existing selection so it is not taken as the answer to this prompt.
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                RhinoDoc.ActiveDoc.Views.Redraw();
            }

            List<T> objs = new List<T>();

            using (var go = new GetObject())
            {
                go.SetCommandPrompt(s_message ?? "Select objects");

                if (p_filter != ObjectType.None) go.GeometryFilter = p_filter;

                go.SubObjectSelect = false;
                go.GroupSelect = b_group;
                // Enter with nothing picked ends the get; since only GetResult.Object is accepted
                // below, that case returns null.
                go.AcceptNothing(true);

                // At least one object and no upper limit. Cancel, Nothing or any result other than
                // Object returns null.
                if (go.GetMultiple(1, 0) != GetResult.Object)
                    return null;

                // Objects that were already selected before the prompt keep their selection.
                if (!b_select && !go.ObjectsWerePreselected)
                {
                    RhinoDoc.ActiveDoc.Objects.UnselectAll();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }

                for (int i = 0; i < go.ObjectCount; i++)
                {
                    ObjRef objRef = go.Object(i);

                    // Objects that are not a T are added as null, so the list length always equals
                    // go.ObjectCount.
                    objs.Add(objRef.Object() as T);
                    RhinoObject rhinoObject = objRef.Object();
                    if (b_select && rhinoObject != null)
                    {
                        // Reselects picks that UnselectAll above cleared when b_select is true.
                        rhinoObject.Select(true);
                    }
                }
            }
            return objs;
        }

        /// <summary>
        /// Gets a collection of Rhino objects.
        /// </summary>
        /// <param name="s_message">The prompt message.</param>
        /// <returns>The list of objects.</returns>
        public static List<RhinoObject> Input_GetOjects(string s_message)
        {
            var go = new GetObject();
            go.SetCommandPrompt(s_message);
            go.GeometryFilter = ObjectType.AnyObject;
            go.SubObjectSelect = false;
            go.GroupSelect = true;
            // Enter finishes the multiple pick.
            go.AcceptEnterWhenDone(true);

            go.GetMultiple(1, 0);
            // Any command result other than Success, including cancel, returns null.
            if (go.CommandResult() != Result.Success)
            {
                return null;
            }

            var result = new List<RhinoObject>();
            foreach (var objRef in go.Objects())
            {
                result.Add(objRef.Object());
            }
            return result;
        }

        /// <summary>
        /// Gets a collection of Rhino Point3ds.
        /// </summary>
        /// <param name="b_drawLines">Whether to draw lines.</param>
        /// <param name="b_inPlane">Whether to constrain input to in-plane.</param>
        /// <param name="s_message1">The first prompt message.</param>
        /// <param name="s_message2">The second prompt message.</param>
        /// <param name="n_maxPoints">The maximum number of points</param>
        /// <returns>The list of Rhino Point3ds.</returns>
        public static List<Point3d> Input_GetPoints(
            bool b_drawLines = false,
            bool b_inPlane = false,
            string s_message1 = null,
            string s_message2 = null,
            int? n_maxPoints = null,
            bool b_basePoint = false
            )
        {
            var gp = new GetPoint();

            // Without a first message the default prompt of GetPoint is used.
            if (!string.IsNullOrEmpty(s_message1)) gp.SetCommandPrompt(s_message1);

            gp.EnableDrawLineFromPoint(b_drawLines);

            if (b_inPlane)
            {
                gp.ConstrainToConstructionPlane(true);
                // The false argument turns off elevator mode while the point is kept on the active
                // construction plane.
                gp.Constrain(RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane(), false);
            }

            int nPoint = 1;

            gp.Get();

            // Cancelling the first point returns null rather than an empty list.
            if (gp.CommandResult() != Result.Success) return null;

            Point3d pt = gp.Point();

            var resultPoints = new List<Point3d>() { pt };

            // With n_maxPoints 1 only the first point is asked for.
            if (n_maxPoints == 1) return resultPoints;

            if (!string.IsNullOrEmpty(s_message2)) gp.SetCommandPrompt(s_message2);

            if (b_drawLines)
            {
                // Draws the polyline through the points taken so far, from two points on; the
                // rubber band to the cursor comes from DrawLineFromPoint.
                gp.DynamicDraw += (sender, args) =>
                {
                    if (resultPoints.Count > 1)
                    {
                        args.Display.DrawPolyline(resultPoints.ToArray(), AppearanceSettings.FeedbackColor);
                    }
                };
            }

            // Null means no limit, so only a cancel ends input. Example: n_maxPoints 3 runs the
            // loop for nPoint 1 and 2 and returns 3 points; 0 or less returns just the first
            // point.
            while ((n_maxPoints == null || nPoint < n_maxPoints))
            {
                if (b_drawLines)
                {
                    gp.DrawLineFromPoint(pt, true);
                }

                // Each new point is taken relative to the last one picked.
                gp.SetBasePoint(pt, true);

                nPoint++;

                // A cancel after the first point ends input but keeps the points gathered so far.
                if (gp.Get() == GetResult.Cancel) break;

                // Any other non-success result discards the gathered points and returns null.
                if (gp.CommandResult() != Result.Success) return null;

                pt = gp.Point();
                resultPoints.Add(pt);
            }
            return resultPoints;
        }

        /// <summary>
        /// Gets a Rhino Line.
        /// </summary>
        /// <param name="n_mode">The getLineMode.</param>
        /// <param name="p_point">The start point .</param>
        /// <param name="s_message1">The first prompt message.</param>
        /// <param name="s_message2">The second prompt message.</param>
        /// <param name="s_message3">The third prompt message.</param>
        /// <returns>The Rhino Line.</returns>
        public static Line? Input_GetLine(
            int n_mode = 0,
            Point3d? p_point = null,
            string s_message1 = null,
            string s_message2 = null,
            string s_message3 = null)
        {
            var gl = new GetLine();

            // Mode 0 lets the user pick any line variation; mode k of 1 or more selects
            // GetLineMode value k - 1, e.g. 1 selects value 0.
            if (n_mode == 0)
            {
                gl.EnableAllVariations(true);
            }
            else
            {
                gl.GetLineMode = (GetLineMode)(n_mode - 1);
            }

            if (p_point != null) gl.SetFirstPoint(p_point.Value);
            if (!string.IsNullOrEmpty(s_message1)) gl.FirstPointPrompt = s_message1;
            if (!string.IsNullOrEmpty(s_message2)) gl.MidPointPrompt = s_message2;
            if (!string.IsNullOrEmpty(s_message3)) gl.SecondPointPrompt = s_message3;

            // Cancel or failure gives null.
            if (gl.Get(out Line line) != Result.Success) return null;

            return line;
        }

        /// <summary>
        /// Retrieves the text input from the client.
        /// </summary>
        /// <param name="s_message">The message to prompt the user with.</param>
        /// <param name="s_defaultString">The default string value.</param>
        /// <param name="p_strings">The strings to be used as options.</param>
        /// <returns>The text input.</returns>
        public static string Input_GetString(string s_message = null, string s_defaultString = null, List<string> p_strings = null)
        {
            var gs = new GetString();
            // Enter with no text is accepted and goes to the default branch below, not to the
            // Cancel case.
            gs.AcceptNothing(true);

            if (s_message is not null)
            {
                gs.SetCommandPrompt(s_message);
            }

            if (s_defaultString is not null)
            {
                gs.SetDefaultString(s_defaultString);
            }

            if (p_strings?.Count > 0)
            {
                foreach (string s in p_strings)
                {
                    gs.AddOption(s);
                }
            }

            switch (gs.Get())
            {
                case GetResult.Cancel:
                    return null;

                case GetResult.Option:
                    // The English option name is returned, so callers compare it with the strings
                    // they passed in p_strings.
                    return gs.Option().EnglishName;

                default:
                    // Covers typed text and the Nothing result.
                    return gs.StringResult();
            }
        }

        #endregion
        #endregion

        #region Math
        /// <summary>
        /// Calculates the distance between 2 points.
        /// </summary>
        /// <param name="p_point1">The first point.</param>
        /// <param name="p_point2">The second point.</param>
        /// <returns>The distance between 2 points.</returns>
        public static double Distance(Point3d p_point1, Point3d p_point2)
        {
            var vec = p_point2 - p_point1;
            return vec.Length;
        }

        /// <summary>
        /// Calculates the distance between a point and a collection of points.
        /// </summary>
        /// <param name="p_point1">The point.</param>
        /// <param name="p_point2">The collection of points.</param>
        /// <returns>The collection of distances.</returns>
        public static object Distance(Point3d p_point1, List<Point3d> p_point2)
        {
            // Distances follow the order of p_point2; an empty list gives an empty result. The
            // List<double> is returned as object, so callers must cast it.
            var distances = new List<double>();
            foreach (var point in p_point2)
            {
                var vec = point - p_point1;
                distances.Add(vec.Length);
            }
            return distances;
        }
        #endregion

        #region Localization

        /// <summary>
        /// Checks whether the current Rhino language is Korean.
        /// </summary>
        /// <returns>A boolean value indicating whether the value is Korean,</returns>
        public static bool IsKorean() => AppearanceSettings.LanguageIdentifier == Localizer.GetLanguageID("ko-KR");

        /// <summary>
        /// Checks whether the current Rhino language is English.
        /// </summary>
        /// <returns>A boolean value indicating whether the value is English.</returns>
        public static bool IsEnglish() => AppearanceSettings.LanguageIdentifier == Localizer.GetLanguageID("en-US");

        /// <summary>
        /// Checks whether the current Rhino language is Japanese.
        /// </summary>
        /// <returns>A boolean value indicating whether the value is Japanese,</returns>
        public static bool IsJapanese() => AppearanceSettings.LanguageIdentifier == Localizer.GetLanguageID("ja-JP");

        #endregion

        #region Log

        #region Environment

        /// <summary>
        /// Writes the localized message to the command line on failure; returns the same value as
        /// CheckGalvaVex.
        /// </summary>
        public static bool CheckGalvaVexAndLog()
        {
            if (!CheckGalvaVex())
            {
                RhinoApp.WriteLine(L.STR("galvaVex is not working on evaluation version."));
                return false;
            }

            return true;
        }

        public static bool CheckGalvaVex()
        {
            // A validated licence or a Cloud Zoo node is required; without either the result is
            // false whatever the installation type.
            if (!RhinoApp.IsLicenseValidated && !RhinoApp.IsCloudZooNode)
            {
                return false;
            }
            // Passing the licence check is not enough; the installation type must also be one of
            // those listed below.
            return IsValidInstallType(RhinoApp.InstallationType);
        }

        private static bool IsValidInstallType(Installation e_installationType)
        {
            // Any installation type not listed, evaluation included, returns false.
            switch (e_installationType)
            {
                case Installation.Commercial:
                case Installation.Educational:
                case Installation.EducationalLab:
                case Installation.NotForResale:
                case Installation.NotForResaleLab:
                case Installation.Beta:
                case Installation.BetaLab:
                    return true;
            }
            return false;
        }

        #endregion

        #endregion
    }
}
