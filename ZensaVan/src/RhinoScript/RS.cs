/*
 * Static script-style helpers over Rhino's active document: converting between ids, object
 * references, document objects and geometry; adding clipping planes, picture frames, points, text
 * and text dots; measuring curve area and bounding boxes; reading and changing text and text dot
 * properties; and prompting the user to pick objects. Most overload families reduce their input
 * (ObjRef, RhinoObject, view name, view) to a Guid-, geometry- or plane-based core overload, which
 * does the work. The document-facing methods fetch RhinoDoc.ActiveDoc on each call rather than
 * holding it, and most of the adding and editing methods redraw the views afterwards. Text and
 * text dot edits share private wrappers that find the geometry, run a lambda that changes it and
 * returns the previous value, and then write the geometry back with Objects.Replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.FileIO;

namespace ZensaVan.RhinoScript
{
    /// <summary>
    /// Holds no state; every member is static and works on whatever document is active at the time
    /// of the call.
    /// </summary>
    public static class RS
    {
        #region members used elsewhere in the code
        #region fields
        #endregion fields

        #region methods
        /// <summary>
        /// Touches no document. It returns the language identifier set in Rhino's appearance
        /// settings.
        /// </summary>
        public static int LocalID()
        {
            return Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
        }
        #endregion methods

        #region overloads used elsewhere in the code
        #region Geometry
        /// <summary>
        /// Returns one entry per input in input order. A null reference stays as a null entry, so
        /// indices line up with the input sequence.
        /// </summary>
        public static List<GeometryBase> Geometries(IEnumerable<ObjRef> iterObjs)
        {
            List<GeometryBase> lstGems = new List<GeometryBase>();

            foreach (ObjRef pObj in iterObjs)
            {
                lstGems.Add(Geometry(pObj));
            }

            return lstGems;
        }
        public static List<GeometryBase> Geometries(IEnumerable<RhinoObject> iterObjs)
        {
            List<GeometryBase> lstGems = new List<GeometryBase>();

            foreach (RhinoObject pObj in iterObjs)
            {
                lstGems.Add(Geometry(pObj));
            }

            return lstGems;
        }
        /// <summary>
        /// Each id is looked up in the active document. An id that is not found gives a null entry
        /// in the same position, so the result can be shorter in meaning but never in count.
        /// </summary>
        public static List<GeometryBase> Geometries(IEnumerable<Guid> iterObjs)
        {
            List<GeometryBase> lstGems = new List<GeometryBase>();

            foreach (Guid guidObj in iterObjs)
            {
                lstGems.Add(Geometry(guidObj));
            }

            return lstGems;
        }
        public static GeometryBase Geometry(ObjRef pObj)
        {
            // The null-conditional turns a null reference into a null result instead of an
            // exception.
            return pObj?.Geometry();
        }
        public static GeometryBase Geometry(RhinoObject pObj)
        {
            return pObj?.Geometry;
        }
        public static GeometryBase Geometry(Guid guidObj)
        {
            // Find yields null for an unknown id, and the ?. then makes the whole result null.
            return RhinoDoc.ActiveDoc.Objects.Find(guidObj)?.Geometry;
        }
        #endregion

        #region RhinoObject
        /// <summary>
        /// Entries are null where an id is not found, keeping the result aligned with the input.
        /// </summary>
        public static List<RhinoObject> RhinoObject(IEnumerable<Guid> iterObjs)
        {
            List<RhinoObject> lstObjs = new List<RhinoObject>();

            foreach (Guid guidObj in iterObjs)
            {
                lstObjs.Add(RhinoObject(guidObj));
            }

            return lstObjs;
        }
        /// <summary>
        /// Unlike the other overloads here, this takes a List rather than any IEnumerable.
        /// </summary>
        public static List<RhinoObject> RhinoObject(List<ObjRef> iterObjs)
        {
            List<RhinoObject> lstObjs = new List<RhinoObject>();

            foreach (ObjRef pObjRef in iterObjs)
            {
                lstObjs.Add(RhinoObject(pObjRef));
            }

            return lstObjs;
        }
        public static RhinoObject RhinoObject(Guid guidObj)
        {
            return RhinoDoc.ActiveDoc.Objects.Find(guidObj);
        }
        /// <summary>
        /// There is no null-conditional here, so the reference must be non-null or the call throws.
        /// </summary>
        public static RhinoObject RhinoObject(ObjRef pObj)
        {
            return pObj.Object();
        }
        #endregion

        #region Guid
        /// <summary>
        /// Strings that fail Guid(string) are dropped, so the result can be shorter than the input
        /// and positions do not line up. GuidAll keeps a null in their place instead.
        /// </summary>
        public static List<Guid> Guids(IEnumerable<string> iterGuids)
        {
            List<Guid> lstGuids = new List<Guid>();

            foreach (string strGuid in iterGuids)
            {
                Guid? iOpt = Guid(strGuid);

                if (iOpt.HasValue)
                {
                    lstGuids.Add(iOpt.Value);
                }
            }

            return lstGuids;
        }
        /// <summary>
        /// Null references are skipped because Guid(ObjRef) returns null for them.
        /// </summary>
        public static List<Guid> Guids(IEnumerable<ObjRef> iterGuids)
        {
            List<Guid> lstGuids = new List<Guid>();

            foreach (ObjRef iter in iterGuids)
            {
                Guid? iOpt = Guid(iter);

                if (iOpt.HasValue)
                {
                    lstGuids.Add(iOpt.Value);
                }
            }

            return lstGuids;
        }
        public static List<Guid> Guids(IEnumerable<RhinoObject> iterGuids)
        {
            List<Guid> lstGuids = new List<Guid>();

            foreach (RhinoObject iter in iterGuids)
            {
                Guid? iOpt = Guid(iter);

                if (iOpt.HasValue)
                {
                    lstGuids.Add(iOpt.Value);
                }
            }

            return lstGuids;
        }
        /// <summary>
        /// One entry per input string, with null where parsing fails, so the result stays aligned
        /// with the input.
        /// </summary>
        public static List<Guid?> GuidAll(IEnumerable<string> iterGuids)
        {
            List<Guid?> lstGuids = new List<Guid?>();

            foreach (string strGuid in iterGuids)
            {
                lstGuids.Add(Guid(strGuid));
            }

            return lstGuids;
        }
        public static List<Guid?> GuidAll(IEnumerable<ObjRef> iterGuids)
        {
            List<Guid?> lstGuids = new List<Guid?>();

            foreach (ObjRef iter in iterGuids)
            {
                lstGuids.Add(Guid(iter));
            }

            return lstGuids;
        }
        public static List<Guid?> GuidAll(IEnumerable<RhinoObject> iterGuids)
        {
            List<Guid?> lstGuids = new List<Guid?>();

            foreach (RhinoObject iter in iterGuids)
            {
                lstGuids.Add(Guid(iter));
            }

            return lstGuids;
        }
        /// <summary>
        /// The string must be non-null, since its Length is read first. A string of 30 characters
        /// or fewer returns null without parsing. A 36-character hyphenated form, or a 32-digit
        /// form, goes on to TryParse.
        /// </summary>
        public static Guid? Guid(string strGuid)
        {
            if (30 >= strGuid.Length)
            {
                return null;
            }

            if (System.Guid.TryParse(strGuid, out System.Guid guidRes))
            {
                return guidRes;
            }

            return null;
        }
        public static Guid? Guid(ObjRef pObj)
        {
            return pObj?.ObjectId;
        }
        public static Guid? Guid(RhinoObject pObj)
        {
            return pObj?.Id;
        }
        #endregion

        #region object manipulation
        /// <summary>
        /// Wraps the single viewport id in a list and hands it to the id-based core overload.
        /// </summary>
        public static Guid AddClippingPlane(Plane stPlane, double fUmagnitude, double fVmagnitude, Guid guidView)
        {
            return AddClippingPlane(stPlane, fUmagnitude, fVmagnitude, (new List<Guid> { guidView }));
        }
        public static Guid AddClippingPlane(Plane stPlane, double fUmagnitude, double fVmagnitude, string strViewName)
        {
            return AddClippingPlane(stPlane, fUmagnitude, fVmagnitude, (new List<string> { strViewName }));
        }
        /// <summary>
        /// Each name is compared exactly, with ==, against the active viewport name of every
        /// standard, non-page view. The view list is fetched again for each name. A name that
        /// matches nothing adds no id. A name that matches several views adds an id for each. An
        /// empty result still goes on to the core overload.
        /// </summary>
        public static Guid AddClippingPlane(Plane stPlane, double fUmagnitude, double fVmagnitude, IEnumerable<string> iterViewNames)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            List<Guid> lstViews = new List<Guid>();
            foreach(string iter in iterViewNames)
            {
                RhinoView[] arrViews = pDoc.Views.GetViewList(true, false);
                foreach(RhinoView iterView in arrViews)
                {
                    if (iterView.ActiveViewport.Name == iter)
                    {
                        lstViews.Add(iterView.ActiveViewportID);
                    }
                }
            }

            return AddClippingPlane(
                   stPlane,
                   fUmagnitude,
                   fVmagnitude,
                   lstViews);
        }
        /// <summary>
        /// Uses the active viewport id of each view, so a view showing a different viewport
        /// contributes that viewport.
        /// </summary>
        public static Guid AddClippingPlane(Plane stPlane, double fUmagnitude, double fVmagnitude, IEnumerable<RhinoView> iterViews)
        {
            List<Guid> guidViews = new List<Guid>();
            foreach(RhinoView iterView in iterViews)
            {
                guidViews.Add(iterView.ActiveViewportID);
            }

            return AddClippingPlane(stPlane,
                                    fUmagnitude,
                                    fVmagnitude,
                                    guidViews);
        }
        /// <summary>
        /// Core overload. Adds the plane through the document's object table, then redraws.
        /// Guid.Empty from the table means the add failed and is turned into an exception, so
        /// callers never receive an empty id.
        /// </summary>
        public static Guid AddClippingPlane(Plane stPlane, double fUmagnitude, double fVmagnitude, IEnumerable<Guid> iterViewIds)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;

            if (null == iterViewIds)
            {
                throw new ArgumentException("lstViews is null in AddClippingPlane()");
            }

            Guid guidRes = pDoc.Objects.AddClippingPlane(
                                stPlane,
                                fUmagnitude,
                                fVmagnitude,
                                iterViewIds);
            if (System.Guid.Empty == guidRes)
            {
                throw new InvalidOperationException("unable to add clipping plane to document");
            }

            pDoc.Views.Redraw();

            return guidRes;
        }
        /// <summary>
        /// The file's existence is checked before anything is added. Note the order: bMakeMesh goes
        /// third in the table call, although it is the last parameter here. An empty id from the
        /// table throws.
        /// </summary>
        public static Guid AddPictureFrame(Plane stPlane, string strPathFile, double fWidth = 0, double fHeight = 0, bool bSelfIllumination = true, bool bEmbed = false, bool bMakeMesh = false)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;

            if (!System.IO.File.Exists(strPathFile))
            {
                throw new ArgumentException($"'{strPathFile}' does not exist or is not a file name");
            }

            Guid guidNewObject = pDoc.Objects.AddPictureFrame(
                                      stPlane,
                                      strPathFile,
                                      bMakeMesh,
                                      fWidth,
                                      fHeight,
                                      bSelfIllumination,
                                      bEmbed);
            if (System.Guid.Empty == guidNewObject)
            {
                throw new InvalidOperationException("Unable to add picture frame to document");
            }

            pDoc.Views.Redraw();

            return guidNewObject;
        }
        /// <summary>
        /// Adds only each object's geometry, not its attributes, and discards the new ids. The
        /// views are redrawn once after the loop rather than once per object.
        /// </summary>
        public static void AddObject(IEnumerable<RhinoObject> iterObjs)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;

            foreach(RhinoObject iter in iterObjs)
            {
                pDoc.Objects.Add(iter.Geometry);
            }

            pDoc.Views.Redraw();
        }
        public static Guid AddObject(RhinoObject pObj)
        {
            return AddObject(pObj.Geometry);
        }
        /// <summary>
        /// Returns whatever id Objects.Add gives, including Guid.Empty, with no check. AddText
        /// relies on this overload to add its text entity and redraw.
        /// </summary>
        public static Guid AddObject(GeometryBase pGeometry)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;

            Guid guidNewObject = pDoc.Objects.Add(pGeometry);
            pDoc.Views.Redraw();

            return guidNewObject;
        }
        public static Guid AddPoint(Point3d stPoint)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            Guid guidRes = pDoc.Objects.AddPoint(stPoint);
            pDoc.Views.Redraw();

            return guidRes;
        }
        /// <summary>
        /// The new point ids are discarded. The views are redrawn once at the end.
        /// </summary>
        public static void AddPoints(IEnumerable<Point3d> iterPoints)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            foreach(Point3d iter in iterPoints)
            {
                pDoc.Objects.AddPoint(iter);
            }
            pDoc.Views.Redraw();
        }
        /// <summary>
        /// Requires an active view. The text plane takes the active viewport's construction plane
        /// orientation, with its origin moved to stPoint.
        /// </summary>
        public static Guid AddText(string strText, Point3d stPoint, double fHeight = 1, string strFont = null, int nFontStyles = 0, TextJustification eJustification = TextJustification.None)
        {
            Plane stPlane = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane();
            stPlane.Origin = stPoint;
            return AddText(strText, stPlane, fHeight, strFont, nFontStyles, eJustification);
        }
        /// <summary>
        /// The low bits of nFontStyles select styles. Bit 0x1 means bold and 0x2 means italic, so 3
        /// asks for both and 0 for neither. When no font name is given, the current dimension
        /// style's font supplies the name and the starting bold and italic. When a name is given,
        /// the starting values are false and false.
        /// </summary>
        public static Guid AddText(string strText, Plane stPlane, double fHeight = 1, string strFont = null, int nFontStyles = 0, TextJustification eJustification = TextJustification.None)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;

            bool bBold = (0 != (nFontStyles & 0x1));
            bool bItalic = (0 != (nFontStyles & 0x2));

            DimensionStyle dimCurrent = pDoc.DimStyles.Current;

            // strFaceName keeps the caller's original value, so the emptiness test below is made
            // before strFont is replaced.
            string strFaceName = strFont;
            bool bCurrentBold = false;
            bool bCurrentItalic = false;
            if (string.IsNullOrEmpty(strFaceName))
            {
                strFont = dimCurrent.Font.QuartetName;
                bCurrentBold = dimCurrent.Font.Bold;
                bCurrentItalic = dimCurrent.Font.Italic;
            }

            // A font must exist under the resolved name with the starting bold and italic, or the
            // method throws before any text is created.
            Font fntRhino = Font.FromQuartetProperties(strFont, bCurrentBold, bCurrentItalic);
            if (null == fntRhino)
            {
                throw new InvalidOperationException($"Failed to create Rhino font('{strFont}') with the specified quartet properties.");
            }

            TextEntity pText = TextEntity.Create(strText, stPlane, dimCurrent, false, 0.0, 0.0);
            pText.TextHeight = fHeight;
            // After the fallback above, strFont is empty only if the style's quartet name was
            // empty. In that case the text keeps the style's font.
            if (!string.IsNullOrEmpty(strFont))
            {
                pText.Font = fntRhino;
            }

            // Bold is only touched when the requested value differs from the starting one. The
            // probe font is looked up under strFont, the caller's name or the style's quartet name;
            // a null probe only logs a message and leaves the text unchanged.
            if (bBold != bCurrentBold)
            {
                // Trace: the style font is bold, no font is passed, and nFontStyles is 0. Then
                // bBold is false and bCurrentBold is true, so the probe looks for a regular face
                // and SetBold(false) clears bold.
                Font fntRhinoBold = Font.FromQuartetProperties(strFont, bBold, false);
                if (null == fntRhinoBold)
                {
                    RhinoApp.WriteLine($"'{strFont}' does not value a 'bold' property so it will not be set.");
                }
                else
                {
                    pText.SetBold(bBold);
                }
            }

            // Works like the bold branch. The probe asks for italic alone, without bold.
            if (bItalic != bCurrentItalic)
            {
                Font fntRhinoItalic = Font.FromQuartetProperties(strFont, false, bItalic);
                if (null == fntRhinoItalic)
                {
                    RhinoApp.WriteLine($"'{strFont}' does not value a 'italic' property so it will not be set.");
                }
                else
                {
                    pText.SetItalic(bItalic);
                }
            }

            if (TextJustification.None != eJustification)
            {
                // Each pair maps a justification bit to an alignment value. The lookup returns the
                // first pair whose bit is set, so list order decides ties.
                List<(int, int)> arrTuplesH = new List<(int, int)>
                {
                    ((int)TextJustification.Left, (int)TextHorizontalAlignment.Left), ((int)TextJustification.Center, (int)TextHorizontalAlignment.Center), ((int)TextJustification.Right, (int)TextHorizontalAlignment.Right)
                };

                // Vertical bits paired with Bottom, Middle and Top. A justification carrying none
                // of them leaves the vertical alignment as the style set it.
                List<(int, int)> arrTuplesV = new List<(int, int)>
                {
                    (0x00010000, (int)TextVerticalAlignment.Bottom), (0x00020000, (int)TextVerticalAlignment.Middle), (0x00040000, (int)TextVerticalAlignment.Top)
                };

                // A combined justification such as BottomRight yields a horizontal part from this
                // map and a vertical part from the next one.
                TextHorizontalAlignment? eH = JustificationToAlignment<TextHorizontalAlignment>(eJustification, arrTuplesH);
                if (eH.HasValue)
                {
                    pText.TextHorizontalAlignment = eH.Value;
                }

                TextVerticalAlignment? eV = JustificationToAlignment<TextVerticalAlignment>(eJustification, arrTuplesV);
                if (eV.HasValue)
                {
                    pText.TextVerticalAlignment = eV.Value;
                }
            }


            Guid guidRes = AddObject(pText);

            return guidRes;
        }
        /// <summary>
        /// Unlike most adders here, this one does not redraw the views. A failed add throws instead
        /// of returning Guid.Empty.
        /// </summary>
        public static Guid AddTextDot(string strText, Point3d stPoint)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            Guid guidRes = pDoc.Objects.AddTextDot(strText, stPoint);
            if (System.Guid.Empty == guidRes)
            {
                throw new InvalidOperationException("Unable to add text dot to document.");
            }

            return guidRes;
        }
        public static double? Area(Guid guidObj)
        {
            return Area(Geometry(guidObj));
        }
        public static double? Area(RhinoObject pObj)
        {
            return Area(Geometry(pObj));
        }
        public static double? Area(ObjRef pObj)
        {
            return Area(Geometry(pObj));
        }
        /// <summary>
        /// Only curves are measured. Surfaces, meshes, breps and null input all give null, as does
        /// a curve for which AreaMassProperties.Compute returns null.
        /// </summary>
        public static double? Area(GeometryBase pObj)
        {
            if (pObj is Curve)
            {
                AreaMassProperties pProps = AreaMassProperties.Compute(pObj as Curve);
                if (null != pProps)
                {
                    return pProps.Area;
                }
            }

            return null;
        }
        /// <summary>
        /// Guid(pObj).Value throws InvalidOperationException when pObj is null, because the
        /// nullable then has no value.
        /// </summary>
        public static List<Point3d> BoundingBox(RhinoObject pObj, string strView, bool bInWorldCoords = true)
        {
            return BoundingBox(Guid(pObj).Value, strView, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(ObjRef pObj, string strView, bool bInWorldCoords = true)
        {
            return BoundingBox(Guid(pObj).Value, strView, bInWorldCoords);
        }
        /// <summary>
        /// Wraps the single id in a list so the name-based multi-object overload does the work.
        /// </summary>
        public static List<Point3d> BoundingBox(Guid guidObject, string strView, bool bInWorldCoords = true)
        {
            List<Guid> lstObj = new List<Guid> { guidObject };
            return BoundingBox(lstObj, strView, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(RhinoObject pObj, Guid guidViewport, bool bInWorldCoords = true)
        {
            return BoundingBox(Guid(pObj).Value, guidViewport, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(ObjRef pObjRef, Guid guidViewport, bool bInWorldCoords = true)
        {
            return BoundingBox(Guid(pObjRef).Value, guidViewport, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(Guid guidObj, Guid guidViewport, bool bInWorldCoords = true)
        {
            List<Guid> iterObjs = new List<Guid> { guidObj };
            return BoundingBox(iterObjs, guidViewport, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(RhinoObject pObj, Plane? stPlane, bool bInWorldCoords = true)
        {
            return BoundingBox(Guid(pObj).Value, stPlane, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(ObjRef pObj, Plane? stPlane, bool bInWorldCoords = true)
        {
            return BoundingBox(Guid(pObj).Value, stPlane, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(Guid guidObj, Plane? stPlane, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds = new List<Guid> { guidObj };
            return BoundingBox(iterObjIds, stPlane, bInWorldCoords);
        }
        /// <summary>
        /// Null objects are dropped by Guids before measuring, rather than causing an error.
        /// </summary>
        public static List<Point3d> BoundingBox(IEnumerable<RhinoObject> iterObjs, string strView, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds = Guids(iterObjs);
            return BoundingBox(iterObjIds, strView, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(IEnumerable<ObjRef> iterObjs, string strView, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds = Guids(iterObjs);
            return BoundingBox(iterObjIds, strView, bInWorldCoords);
        }
        /// <summary>
        /// Only the main viewports of standard views are searched, and names are compared exactly.
        /// If no viewport matches, the result is null rather than an exception. A match uses that
        /// viewport's construction plane.
        /// </summary>
        public static List<Point3d> BoundingBox(IEnumerable<Guid> iterObjIds, string strView, bool bInWorldCoords = true)
        {
            RhinoView[] views = RhinoDoc.ActiveDoc.Views.GetStandardRhinoViews();
            foreach (RhinoView iter in views)
            {
                RhinoViewport viewport = iter.MainViewport;
                if (viewport.Name == strView)
                {
                    Plane stPlane = viewport.ConstructionPlane();
                    return BoundingBox(iterObjIds, stPlane, bInWorldCoords);
                }
            }

            return null;
        }
        public static List<Point3d> BoundingBox(IEnumerable<RhinoObject> iterObjs, Guid guidViewport, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds = Guids(iterObjs);
            return BoundingBox(iterObjIds, guidViewport, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(IEnumerable<ObjRef> iterObjrefs, Guid guidViewport, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds = Guids(iterObjrefs);
            return BoundingBox(iterObjIds, guidViewport, bInWorldCoords);
        }
        /// <summary>
        /// Matches the main viewport id of each standard view. Returns null when none matches.
        /// </summary>
        public static List<Point3d> BoundingBox(IEnumerable<Guid> iterObjIds, Guid guidViewport, bool bInWorldCoords = true)
        {
            RhinoView[] views = RhinoDoc.ActiveDoc.Views.GetStandardRhinoViews();
            foreach (RhinoView iter in views)
            {
                RhinoViewport viewport = iter.MainViewport;
                if (viewport.Id == guidViewport)
                {
                    Plane stPlane = viewport.ConstructionPlane();
                    return BoundingBox(iterObjIds, stPlane, bInWorldCoords);
                }
            }

            return null;
        }
        public static List<Point3d> BoundingBox(IEnumerable<RhinoObject> iterObjs, Plane? stPlane, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds = Guids(iterObjs);
            return BoundingBox(iterObjIds, stPlane, bInWorldCoords);
        }
        public static List<Point3d> BoundingBox(IEnumerable<ObjRef> iterObjIds, Plane? stPlane, bool bInWorldCoords = true)
        {
            List<Guid> iterObjIds2 = Guids(iterObjIds);
            return BoundingBox(iterObjIds2, stPlane, bInWorldCoords);
        }
        /// <summary>
        /// Core overload. With a plane, each object's box is computed after ChangeBasis(WorldXY,
        /// plane), so the box is aligned with that plane's axes. Ids missing from the document are
        /// skipped. The box starts from Empty, so the first valid object box becomes the union. An
        /// empty id list, or one with no boxable objects, leaves the box invalid and throws.
        /// </summary>
        public static List<Point3d> BoundingBox(IEnumerable<Guid> iterObjIds, Plane? stPlane, bool bInWorldCoords = true)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;

            Transform? stPlaneToWorld = null;
            if (stPlane.HasValue)
            {
                stPlaneToWorld = Transform.ChangeBasis(Plane.WorldXY, stPlane.Value);
            }

            BoundingBox oCombinedBox = Rhino.Geometry.BoundingBox.Empty;
            foreach (Guid iter in iterObjIds)
            {
                RhinoObject pObj = pDoc.Objects.FindId(iter);
                if (pObj is not null)
                {
                    BoundingBox? iOpt_BoundingBox = ObjectBoundingBox(pObj, stPlaneToWorld);
                    if (iOpt_BoundingBox.HasValue)
                    {
                        oCombinedBox = Rhino.Geometry.BoundingBox.Union(oCombinedBox, iOpt_BoundingBox.Value);
                    }
                }
            }

            if (!oCombinedBox.IsValid)
            {
                throw new InvalidOperationException("Invalid bounding box.");
            }

            // GetCorners yields the eight corners of the box.
            List<Point3d> lstReturn = new List<Point3d>(oCombinedBox.GetCorners());
            // Without a plane the corners are already world-aligned. With a plane and
            // bInWorldCoords false, they are returned in the plane's basis.
            if (bInWorldCoords &&
                stPlane.HasValue)
            {
                // The arguments are swapped from the first basis change, so this transform is its
                // inverse and maps the plane-aligned corners back.
                Transform stPlaneToWorld2 = Transform.ChangeBasis(stPlane.Value, Plane.WorldXY);
                for (int iPoint = 0; iPoint < lstReturn.Count; iPoint++)
                {
                    Point3d stCorner = lstReturn[iPoint];
                    stCorner.Transform(stPlaneToWorld2);
                    lstReturn[iPoint] = stCorner;
                }
            }

            return lstReturn;
        }
        public static bool CompareGeometry(ObjRef pFirst, ObjRef pSecond)
        {
            return CompareGeometry(pFirst.Geometry(), pSecond.Geometry());
        }
        public static bool CompareGeometry(RhinoObject pFirst, RhinoObject pSecond)
        {
            return CompareGeometry(pFirst.Geometry, pSecond.Geometry);
        }
        public static bool CompareGeometry(GeometryBase pFirst, GeometryBase pSecond)
        {
            return GeometryBase.GeometryEquals(pFirst, pSecond);
        }
        /// <summary>
        /// Either id missing from the document gives false instead of passing null geometry to the
        /// comparison.
        /// </summary>
        public static bool CompareGeometry(Guid guidFirst, Guid guidSecond)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            RhinoObject pObj1 = pDoc.Objects.Find(guidFirst);
            RhinoObject pObj2 = pDoc.Objects.Find(guidSecond);

            if (null == pObj1 || null == pObj2)
            {
                return false;
            }

            return CompareGeometry(pObj1.Geometry, pObj2.Geometry);
        }
        public static List<Guid> ExplodeText(Guid guidObj, bool bDelete = false)
        {
            return ExplodeText(RhinoObject(guidObj), bDelete);
        }
        public static List<Guid> ExplodeText(ObjRef pObj, bool bDelete = false)
        {
            return ExplodeText(RhinoObject(pObj), bDelete);
        }
        /// <summary>
        /// Returns null for a null object or for geometry that is not a text entity. Otherwise the
        /// text's outline curves are added with the original object's attributes, and their new ids
        /// are returned in Explode order.
        /// </summary>
        public static List<Guid> ExplodeText(RhinoObject pObj, bool bDelete = false)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            if (null == pObj)
            {
                return null;
            }

            List<Guid> guidNew = new List<Guid>();

            TextEntity teTextEntity = pObj.Geometry as TextEntity;
            if (teTextEntity is not null)
            {
                Curve[] arrNewCurves = teTextEntity.Explode();
                ObjectAttributes oaAttributes = pObj.Attributes;

                foreach (Curve iter in arrNewCurves)
                {
                    guidNew.Add(pDoc.Objects.AddCurve(iter, oaAttributes));
                }

                // The original is deleted only after its curves are added, so its attributes have
                // already been read.
                if (bDelete)
                {
                    pDoc.Objects.Delete(pObj, true);
                }

                pDoc.Views.Redraw();

                return guidNew;
            }
            return null;
        }
        public static bool IsClippingPlane(RhinoObject pObj)
        {
            return IsClippingPlane(Geometry(pObj));
        }
        public static bool IsClippingPlane(ObjRef pObj)
        {
            return IsClippingPlane(Geometry(pObj));
        }
        public static bool IsClippingPlane(GeometryBase pObj)
        {
            if (null == pObj)
            {
                return false;
            }

            return pObj is ClippingPlaneSurface;
        }
        /// <summary>
        /// The geometry's ObjectType is read without a null check, so the id must belong to an
        /// existing object or this throws. IsText(Guid) uses a type test instead and returns false
        /// for a missing object.
        /// </summary>
        public static bool IsPoint(Guid guidObj)
        {
            GeometryBase pObj = Geometry(guidObj);
            return ObjectType.Point == pObj.ObjectType;
        }
        public static bool IsText(Guid guidObj)
        {
            GeometryBase pObj = Geometry(guidObj);
            return pObj is TextEntity;
        }
        /// <summary>
        /// Like IsPoint, the id must exist, or reading ObjectType throws.
        /// </summary>
        public static bool IsTextDot(Guid guidObj)
        {
            GeometryBase pObj = Geometry(guidObj);
            return ObjectType.TextDot == pObj.ObjectType;
        }
        public static bool IsText(RhinoObject pObj)
        {
            return IsText(Geometry(pObj));
        }
        public static bool IsText(ObjRef pObj)
        {
            return IsText(Geometry(pObj));
        }
        public static bool IsText(GeometryBase pObj)
        {
            if (null == pObj)
            {
                return false;
            }

            return pObj is TextEntity;
        }
        public static bool IsTextDot(RhinoObject pObj)
        {
            return IsTextDot(Geometry(pObj));
        }
        public static bool IsTextDot(ObjRef pObj)
        {
            return IsTextDot(Geometry(pObj));
        }
        public static bool IsTextDot(GeometryBase pObj)
        {
            if (null == pObj)
            {
                return false;
            }

            return (pObj is TextDot);
        }
        public static Point3d? PointCoordinates(RhinoObject pObj, Point3d? stPoint = null)
        {
            return PointCoordinates(Guid(pObj).Value, stPoint);
        }
        public static Point3d? PointCoordinates(ObjRef pObj, Point3d? stPoint = null)
        {
            return PointCoordinates(Guid(pObj).Value, stPoint);
        }
        /// <summary>
        /// Returns the point's location from before any change. When stPoint is given, the document
        /// object is replaced by a point at the new location and the views are redrawn. Ids that
        /// are not point objects return null and change nothing.
        /// </summary>
        public static Point3d? PointCoordinates(Guid guidObj, Point3d? stPoint = null)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            Point pPoint = Geometry(guidObj) as Point;

            if (null != pPoint)
            {
                Point3d stPointRes = pPoint.Location;
                if (stPoint.HasValue)
                {
                    pDoc.Objects.Replace(guidObj, stPoint.Value);
                    pDoc.Views.Redraw();
                }

                return stPointRes;
            }

            return null;
        }
        /// <summary>
        /// Each of these setters always assigns the given value and returns the value it replaced.
        /// A non-text-dot id returns the type's default: null, 0 or the origin.
        /// </summary>
        public static string TextDotFont(Guid guidObj, string strFontFace)
        {
            return TextDotWrapper<string>(guidObj, strFontFace, textdot =>
            {
                string strOld = textdot.FontFace;
                textdot.FontFace = strFontFace;
                return strOld;
            });
        }
        public static int TextDotHeight(Guid guidObj, int nHeight)
        {
            return TextDotWrapper<int>(guidObj, nHeight, textdot =>
            {
                int nOld = textdot.FontHeight;
                textdot.FontHeight = nHeight;
                return nOld;
            });
        }
        public static Point3d TextDotPoint(Guid guidObj, Point3d stPoint)
        {
            return TextDotWrapper<Point3d>(guidObj, stPoint, textdot =>
            {
                Point3d stOld = textdot.Point;
                textdot.Point = stPoint;
                return stOld;
            });
        }
        /// <summary>
        /// Despite sharing a name with the Point3d overload, this one sets the dot's text and
        /// returns the old text.
        /// </summary>
        public static string TextDotPoint(Guid guidObj, string strText)
        {
            return TextDotWrapper<string>(guidObj, strText, textdot =>
            {
                string strOld = textdot.Text;
                textdot.Text = strText;
                return strOld;
            });
        }
        /// <summary>
        /// Applies fnSet to the dot obtained through Geometry, then writes it back with
        /// Objects.Replace and redraws. No Replace happens when the id is not a text dot.
        /// </summary>
        private static T TextDotWrapper<T>(Guid guidObj, T typeValue, Func<TextDot, T> fnSet)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            TextDot pTextDot = Geometry(guidObj) as TextDot;
            if (null != pTextDot)
            {
                T oldTextDotText = fnSet(pTextDot);

                pDoc.Objects.Replace(guidObj, pTextDot);
                pDoc.Views.Redraw();

                return oldTextDotText;
            }

            return default(T);
        }
        /// <summary>
        /// With a null name, the call only reads the current quartet name. The wrapper then skips
        /// Replace, because the new value is null.
        /// </summary>
        public static string TextObjectFont(Guid guidObj, string strFontName = null)
        {
            return TextObjectWrapper<string>(guidObj, strFontName, textEntity =>
            {
                RhinoDoc pDoc = RhinoDoc.ActiveDoc;
                Font fntTextEntity = textEntity.Font;
                string strOldRes = fntTextEntity.QuartetName;

                if (null == strFontName)
                {
                    return strOldRes;
                }

                // Tries the current bold and italic combination first, then regular, bold, italic
                // and bold italic. The first face that exists under that name wins, so a style may
                // change when the current combination is not available.
                Font fntNew = Font.FromQuartetProperties(strFontName, fntTextEntity.Bold, fntTextEntity.Italic) ??
                              Font.FromQuartetProperties(strFontName, false, false) ??
                              Font.FromQuartetProperties(strFontName, true, false) ??
                              Font.FromQuartetProperties(strFontName, false, true) ??
                              Font.FromQuartetProperties(strFontName, true, true);
                // Returning null here makes the wrapper skip Replace, so the text is left as it
                // was.
                if (null == fntNew)
                {
                    return null;
                }

                textEntity.Font = fntNew;

                return strOldRes;
            });
        }
        /// <summary>
        /// With fHeight null, the height is only read, because the wrapper skips Replace on a null
        /// new value. .Value throws when the id is not a text object, since the wrapper then
        /// returns null.
        /// </summary>
        public static double TextObjectHeight(Guid guidObj, double? fHeight = null)
        {
            return TextObjectWrapper<double?>(guidObj, fHeight, textEntity =>
            {
                double fOldRes = textEntity.TextHeight;
                if (fHeight.HasValue)
                {
                    textEntity.TextHeight = fHeight.Value;
                }

                return fOldRes;
            }).Value;
        }
        /// <summary>
        /// Same read-or-set pattern as TextObjectHeight. A non-text id makes .Value throw.
        /// </summary>
        public static Plane TextObjectPlane(Guid guidObj, Plane? stPlane = null)
        {
            return TextObjectWrapper<Plane?>(guidObj, stPlane, textEntity =>
            {
                Plane stPlaneOld = textEntity.Plane;
                if (stPlane.HasValue)
                {
                    textEntity.Plane = stPlane.Value;
                }

                return stPlaneOld;
            }).Value;
        }
        /// <summary>
        /// Plane is a struct, so the modified copy must be assigned back to textEntity.Plane for
        /// the move to take effect.
        /// </summary>
        public static Point3d TextObjectPoint(Guid guidObj, Point3d? stPoint = null)
        {
            return TextObjectWrapper<Point3d?>(guidObj, stPoint, textEntity =>
            {
                Plane stPlane = textEntity.Plane;
                Point3d stPointOld = stPlane.Origin;
                if (stPoint.HasValue)
                {
                    stPlane.Origin = stPoint.Value;
                    textEntity.Plane = stPlane;
                }

                return stPointOld;
            }).Value;
        }
        /// <summary>
        /// Both flags null means read only. A flag that is null keeps the font's current value.
        /// Example: bBold true, bItalic null, with an italic font, asks FindOrCreate for the same
        /// face as bold italic.
        /// </summary>
        public static (bool? bBold, bool? bItalic)? TextObjectStyle(Guid guidObj, bool? bBold = null, bool? bItalic = null)
        {
            // The (bBold, bItalic) tuple wrapped in a nullable is non-null even when both flags
            // are null, so the wrapper's null check on newValue does not block Replace here.
            return TextObjectWrapper<(bool? bBold, bool? bItalic)?>(guidObj, (bBold, bItalic), textEntity =>
            {
                RhinoDoc pDoc = RhinoDoc.ActiveDoc;
                Font fnt = textEntity.Font;

                bool oldBold = fnt.Bold;
                bool oldItalic = fnt.Italic;
                if (null == bBold && null == bItalic)
                {
                    return (oldBold, oldItalic);
                }

                int nFontIndex = pDoc.Fonts.FindOrCreate(fnt.FaceName, bBold.HasValue ? bBold.Value : fnt.Bold, bItalic.HasValue ? bItalic.Value : fnt.Italic);
                // A negative index means the font table neither found nor created the face. The
                // null return makes the wrapper skip Replace.
                if (0 > nFontIndex)
                {
                    // Not found or cannot create
                    return null;
                }

                textEntity.Font = pDoc.Fonts[nFontIndex];

                return (oldBold, oldItalic);
            });
        }
        /// <summary>
        /// When strText is given, the plain text is replaced. Bold, italic and underline are
        /// reapplied afterwards, but only when they had covered the whole text. Partly styled text
        /// is not restyled.
        /// </summary>
        public static string TextObjectText(Guid guidObj, string strText = null)
        {
            return TextObjectWrapper<string>(guidObj, strText, textEntity =>
            {
                string oldText = textEntity.PlainText;

                if (null != strText)
                {
                    bool bWasBold = textEntity.IsAllBold();
                    bool bWasItalic = textEntity.IsAllItalic();
                    bool bWasUnderline = textEntity.IsAllUnderlined();

                    textEntity.PlainText = strText;

                    if (bWasBold)
                    {
                        textEntity.SetBold(true);
                    }

                    if (bWasItalic)
                    {
                        textEntity.SetItalic(true);
                    }

                    if (bWasUnderline)
                    {
                        textEntity.SetUnderline(true);
                    }
                }

                return oldText;
            });
        }
        /// <summary>
        /// Replace runs only when both the requested value and the lambda's result are non-null. A
        /// null request means the call only reads. A null result means the lambda could not apply
        /// the change. The default of T is returned when the id is not a text entity.
        /// </summary>
        private static T TextObjectWrapper<T>(Guid guidObj, T newValue, Func<TextEntity, T> fnSet)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            TextEntity pTextEntity = Geometry(guidObj) as TextEntity;
            if (null != pTextEntity)
            {
                T oldValue = fnSet(pTextEntity);
                if (null != newValue &&
                    null != oldValue)
                {
                    pDoc.Objects.Replace(guidObj, pTextEntity);
                    pDoc.Views.Redraw();
                }

                return oldValue;
            }

            return default(T);
        }
        #endregion

        #region Prompts
        /// <summary>
        /// Without bPreselect, the selection is cleared first, so objects selected beforehand are
        /// not taken silently. Returns null when Get does not yield an object, including when the
        /// user presses Enter (accepted as nothing) or cancels.
        /// </summary>
        public static (Guid objguid, ObjRef objref)? GetObject(string strMessage, ObjectType eFilter = ObjectType.AnyObject, bool bPreselect = false, bool bSelect = false, Func<RhinoObject, GeometryBase, ComponentIndex, bool> fnCustomFilter = null, bool bSubobjects = false)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            if (!bPreselect)
            {
                pDoc.Objects.UnselectAll();
                pDoc.Views.Redraw();
            }

            FilteredGetObject getobjSingle = new FilteredGetObject(fnCustomFilter);
            // Optional items
            if (!string.IsNullOrEmpty(strMessage))
            {
                getobjSingle.SetCommandPrompt(strMessage);
            }

            if (eFilter != ObjectType.AnyObject)
            {
                getobjSingle.GeometryFilter = eFilter;
            }

            // Group selection is always off, so picking a grouped object yields only that object.
            getobjSingle.SubObjectSelect = bSubobjects;

            // Mandatory items
            getobjSingle.GroupSelect = false;
            getobjSingle.AcceptNothing(true);
            if (GetResult.Object != getobjSingle.Get())
            {
                return null;
            }

            // The reference, object and preselection flag are read before Dispose, which ends the
            // getter's use.
            ObjRef pObjRef = getobjSingle.Object(0);
            RhinoObject pRhinoObj = pObjRef.Object();
            bool bWasPreselected = getobjSingle.ObjectsWerePreselected;

            getobjSingle.Dispose();
            // If the pick was not preselected and bSelect is false, all selection is cleared.
            // Select(bSelect) then also leaves the picked object selected or deselected to match
            // bSelect.
            if (!bSelect && !bWasPreselected)
            {
                pDoc.Objects.UnselectAll();
                pDoc.Views.Redraw();
            }
            pRhinoObj.Select(bSelect);

            return (pRhinoObj.Id, pObjRef);
        }
        /// <summary>
        /// Returns the picked ids in the getter's order, or null when the user ends without a pick
        /// or cancels. ienumAllowedObjects, when given, limits which objects can be picked, through
        /// FilteredGetObjects.
        /// </summary>
        public static List<Guid> GetObjects(string strMessage = null,
                                            ObjectType eFilter = ObjectType.AnyObject,
                                            bool bGroup = true,
                                            bool bPreselect = false,
                                            bool bSelect = false,
                                            IEnumerable<Guid> ienumAllowedObjects = null,
                                            int nMinimumCount = 1,
                                            int nMaximumCount = 0,
                                            Func<RhinoObject, GeometryBase, ComponentIndex, bool> fnCustomFilter = null)
        {
            RhinoDoc pDoc = RhinoDoc.ActiveDoc;
            if (!bPreselect)
            {
                pDoc.Objects.UnselectAll();
                pDoc.Views.Redraw();
            }

            // Copied into a HashSet so the per-object filter check is a set lookup. A null
            // argument leaves the filter unrestricted.
            HashSet<Guid> setAllowedObjs = ienumAllowedObjects == null ? null : new HashSet<Guid>(ienumAllowedObjects);

            FilteredGetObjects getobjMultiple = new FilteredGetObjects(fnCustomFilter, setAllowedObjs);
            // Optional items
            getobjMultiple.SetCommandPrompt(strMessage ?? "Select objects");
            if (eFilter != ObjectType.AnyObject)
            {
                getobjMultiple.GeometryFilter = eFilter;
            }

            // Subobject picking is always off here. Each result is a whole object id.
            getobjMultiple.SubObjectSelect = false;

            // Mandatory items
            getobjMultiple.GroupSelect = bGroup;
            getobjMultiple.AcceptNothing(true);
            if (GetResult.Object != getobjMultiple.GetMultiple(nMinimumCount, nMaximumCount))
            {
                return null;
            }

            // Preselected objects stay selected when bSelect is false; only objects picked during
            // the prompt are deselected.
            if (!bSelect && !getobjMultiple.ObjectsWerePreselected)
            {
                pDoc.Objects.UnselectAll();
                pDoc.Views.Redraw();
            }

            int objCount = getobjMultiple.ObjectCount;
            List<Guid> lstReturn = new List<Guid>();

            for (int iObjIndex = 0; iObjIndex < objCount; iObjIndex++)
            {
                ObjRef pObjRef = getobjMultiple.Object(iObjIndex);
                lstReturn.Add(pObjRef.ObjectId);
                
                RhinoObject pObj = pObjRef.Object();

                // Only with bSelect true is each picked object selected. The null-conditional
                // skips references whose object cannot be resolved.
                if (bSelect)
                {
                    pObj?.Select(bSelect);
                }
            }

            getobjMultiple.Dispose();
            return lstReturn;
        }
        #endregion
        #endregion overloads used elsewhere in the code

        #region internal
        /// <summary>
        /// Only the two alignment enums are accepted, and any other T throws before the map is
        /// read. Each pair is tested in list order, and the first bit set in the justification
        /// decides the result. Null means no bit in the map is set.
        /// </summary>
        internal static T? JustificationToAlignment<T>(TextJustification justifiaction, List<(int bit, int value)> map) where T : struct, Enum
        {
            if (typeof(T) != typeof(TextHorizontalAlignment) &&
                typeof(T) != typeof(TextVerticalAlignment))
            {
                throw new ArgumentException($"Type {typeof(T).Name} is not supported.");
            }

            foreach ((int bit, int value) in map)
            {
                if (0 != ((int)justifiaction & bit))
                {
                    return (T)Enum.ToObject(typeof(T), value);
                }
            }

            return null;
        }
        /// <summary>
        /// Null geometry gives null, and BoundingBox then skips the object. With no transform the
        /// box is world-aligned and computed accurately. With a transform, GetBoundingBox returns
        /// the box of the transformed geometry without moving the object.
        /// </summary>
        internal static BoundingBox? ObjectBoundingBox(RhinoObject pObj, Transform? pTransform)
        {
            if (null == pObj.Geometry)
            {
                return null;
            }

            if (!pTransform.HasValue)
            {
                return pObj.Geometry.GetBoundingBox(true);
            }

            return pObj.Geometry.GetBoundingBox(pTransform.Value);
        }
        /// <summary>
        /// Single-pick getter that runs an optional caller predicate on each candidate.
        /// </summary>
        internal class FilteredGetObject : GetObject
        {
            private readonly Func<RhinoObject, GeometryBase, ComponentIndex, bool> _filterFunc;

            public FilteredGetObject(Func<RhinoObject, GeometryBase, ComponentIndex, bool> fnFilter)
            {
                this._filterFunc = fnFilter;
            }

            /// <summary>
            /// With no predicate, every candidate passes. A predicate that throws is treated as
            /// accepting the candidate, so a faulty filter never blocks the prompt.
            /// </summary>
            public override bool CustomGeometryFilter(RhinoObject pObj, GeometryBase pGeometry, ComponentIndex pComponentIndex)
            {
                if (null != this._filterFunc)
                {
                    try
                    {
                        return this._filterFunc(pObj, pGeometry, pComponentIndex);
                    }
                    catch
                    {
                        return true;
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Multi-pick getter that combines an optional allowed-id set with an optional caller
        /// predicate.
        /// </summary>
        internal class FilteredGetObjects : GetObject
        {
            private readonly Func<RhinoObject, GeometryBase, ComponentIndex, bool> _filterFunc;

            /// <summary>
            /// Null means any id is allowed.
            /// </summary>
            private readonly HashSet<Guid> _allowedIds;

            public FilteredGetObjects(Func<RhinoObject, GeometryBase, ComponentIndex, bool> fnFilter, HashSet<Guid> setAllowedIds = null)
            {
                this._filterFunc = fnFilter;
                this._allowedIds = setAllowedIds;
            }

            /// <summary>
            /// The allowed-set check runs before the predicate and can only reject. A predicate
            /// exception counts as acceptance, as in FilteredGetObject. With neither set nor
            /// predicate, every candidate passes.
            /// </summary>
            public override bool CustomGeometryFilter(RhinoObject pObj, GeometryBase pGeometry, ComponentIndex pComponentIndex)
            {
                // First check if the object is in the allowed set (if provided)
                if (null != this._allowedIds && !this._allowedIds.Contains(pObj.Id))
                {
                    return false;
                }

                // Then apply any custom filter function
                if (null != this._filterFunc)
                {
                    try
                    {
                        return this._filterFunc(pObj, pGeometry, pComponentIndex);
                    }
                    catch
                    {
                        return true;
                    }
                }

                return true;
            }
        }
        #endregion internal
        #endregion
    }
}
