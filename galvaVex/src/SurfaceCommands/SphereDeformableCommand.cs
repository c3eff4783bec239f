/*
 * Builds a deformable sphere. The user draws a sphere with Rhino's _Sphere command, and its poles
 * and a middle point are taken from one isocurve. A deformable degree-3 circle is drawn through
 * those three points, half of it is kept, and that half is revolved around the pole axis. The U
 * and V control-point counts come from an ini file, can be changed through command options, are
 * clamped to at least MINIMUM and are saved back. The helper objects (sphere, circle, half curve)
 * are removed through Cleanup once created, leaving what _Revolve makes.
 */
using galvaVex.Utilities;
using ZensaVan.Localization;
using static ZensaVan.Utilities.UTL;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using ObjectType = Rhino.DocObjects.ObjectType;

namespace galvaVex.SurfaceCommands
{
    /// <summary>
    /// ScriptRunner is the style Rhino requires for a command that runs other commands as scripts,
    /// as the _Sphere, _Circle and _Revolve macros here do.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class SphereDeformableCommand : Command
    {
        const string SECTION = "sphere_deformable";
        const string KEY_U = "u";
        const string KEY_V = "v";

        /// <summary>
        /// Lower bound for both counts, enforced by Clamp and by the option limits.
        /// </summary>
        const int MINIMUM = 6;

        private void RegisterLocalization()
        {
            L.RegSTR("Point count", new (string, string)[] {
                ("en-US", "Sphere control points count"),
                ("ko-KR", "구 제어점 개수 옵션"),
                ("ja-JP", "球の制御点の数"),
                ("zh-CN", "球体控制点数量"),
                ("zh-TW", "球體控制點數量"),
                ("fr-FR", "Nombre de points de contrôle de la sphère"),
                ("de-DE", "Anzahl der Kontrollpunkte der Kugel"),
                ("it-IT", "Numero di punti di controllo della sfera"),
                ("es-ES", "Número de puntos de control de la esfera"),
                ("cs-CZ", "Počet řídicích bodů koule"),
                ("pl-PL", "Liczba punktów kontrolnych kuli"),
                ("pt-PT", "Número de pontos de controlo da esfera"),
                ("pt-BR", "Número de pontos de controlo da esfera"),
                ("ru-RU", "Число контрольных точек сферы"),
            });
        }
        private readonly Localizer L = Localizer.Create();

        public SphereDeformableCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static SphereDeformableCommand Instance { get; private set; }

        public override string EnglishName => "SphereDeformable";

        /// <summary>
        /// The settings file lives in the directory returned by GalvaVexDirectory; both keys are
        /// stored under SECTION.
        /// </summary>
        static string IniPath => System.IO.Path.Combine(ZensaVan.Utilities.UTL.GalvaVexDirectory(), "galvaVex.ini");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            string path = IniPath;
            // Stored values are clamped before they seed the options, with defaults of 8 for U and
            // 7 for V; the option itself also refuses values below MINIMUM.
            OptionInteger _u = new OptionInteger(Clamp(ZensaVan.Utilities.UTL.GetSetting(path, SECTION, KEY_U, 8)), true, MINIMUM);
            OptionInteger _v = new OptionInteger(Clamp(ZensaVan.Utilities.UTL.GetSetting(path, SECTION, KEY_V, 7)), true, MINIMUM);
            GetOption go = new GetOption();
            go.SetCommandPrompt(L.STR("Point count"));
            go.AcceptNothing(true);
            go.AddOptionInteger("U", ref _u);
            go.AddOptionInteger("V", ref _v);
            GetResult res;
            // Loops while the user changes an option; pressing Enter returns Nothing and accepts
            // the current values.
            do
            {
                res = go.Get();
            } while (res == GetResult.Option);
            if (res != GetResult.Nothing && go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }

            // Values are clamped again and saved before the sphere is drawn, so they persist even
            // if the rest of the command fails.
            int u = Clamp(_u.CurrentValue);
            int v = Clamp(_v.CurrentValue);
            ZensaVan.Utilities.UTL.SaveSetting(path, SECTION, KEY_U, u);
            ZensaVan.Utilities.UTL.SaveSetting(path, SECTION, KEY_V, v);

            // The user draws the sphere interactively; the first collected Brep or Surface is used
            // and any other collected objects are ignored.
            List<RhinoObject> sphereCollected = galvaVex.Utilities.Macro.RunAndCollect(doc, "_noecho _Sphere", b_echo: true);
            RhinoObject sphere = null;
            foreach (RhinoObject ro in sphereCollected)
            {
                if (ro.Geometry is Brep || ro.Geometry is Surface)
                {
                    sphere = ro;
                    break;
                }
            }
            if (sphere is null)
            {
                return Result.Cancel;
            }

            if (!Meridian(sphere, out Point3d A, out Point3d B, out Point3d M))
            {
                doc.Objects.Delete(sphere, quiet: true);
                return Result.Failure;
            }

            doc.Views.RedrawEnabled = false;

            // The circle gets twice the V steps above the minimum, plus the minimum: V=7 gives
            // (7-6)*2+6=8 points, and V=6 gives 6.
            int pointCount = (v - MINIMUM) * 2 + MINIMUM;
            // W writes each point as a world coordinate; the trailing space ends the last point
            // input.
            string script = "_Circle _Deformable _Degree=3 _PointCount=" + pointCount.ToString() + " _3Point " + W(A) + " " + W(B) + " " + W(M) + " ";
            List<RhinoObject> circleCollected = galvaVex.Utilities.Macro.RunAndCollect(doc, script, b_echo: true);
            RhinoObject circle = circleCollected.Count > 0 ? circleCollected[0] : null;
            // lat is null when no circle was collected, when the object is not a curve, or when
            // the trim fails; the helpers created so far are then removed.
            Curve lat = circle is null ? null : HalfOf(circle);
            if (lat is null)
            {
                Cleanup(doc, sphere, circle, Guid.Empty);
                doc.Views.RedrawEnabled = true;
                return Result.Failure;
            }
            // The half is added as its own object so it can be selected for _Revolve.
            Guid halfId = doc.Objects.AddCurve(lat);
            if (halfId == Guid.Empty)
            {
                Cleanup(doc, sphere, circle, Guid.Empty);
                doc.Views.RedrawEnabled = true;
                return Result.Failure;
            }

            // Only the half curve is selected, so _Revolve acts on it alone; the axis runs from
            // pole A to pole B, and the full-circle revolve uses U as its point count.
            doc.Objects.UnselectAll();
            doc.Objects.Select(halfId, true);
            galvaVex.Utilities.Macro.Run("_Revolve " + W(A) + " " + W(B) + " _Deformable=_Yes _PointCount=" + u.ToString() + " _FullCircle", b_echo: true);
            Cleanup(doc, sphere, circle, halfId);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }
        /// <summary>
        /// Reads the isocurve where the first parameter sits at its minimum and the second varies.
        /// Its start and end become poleA and poleB, and the point at half its length becomes
        /// middle. For a Brep, the first face's underlying surface is used. Returns false when no
        /// surface or curve is found, or when any point is invalid.
        /// </summary>
        static bool Meridian(RhinoObject sphere, out Point3d poleA, out Point3d poleB, out Point3d middle)
        {
            poleA = poleB = middle = Point3d.Unset;

            Surface surface = sphere.Geometry as Surface;
            if (surface is null)
            {
                if (sphere.Geometry is not Brep brep || brep.Faces.Count == 0)
                {
                    return false;
                }
                surface = brep.Faces[0].UnderlyingSurface();
            }
            if (surface is null)
            {
                return false;
            }
            Curve meridian = surface.IsoCurve(1, surface.Domain(0).Min);
            if (meridian is null)
            {
                return false;
            }
            poleA = meridian.PointAtStart;
            poleB = meridian.PointAtEnd;
            middle = meridian.PointAtNormalizedLength(0.5);
            return poleA.IsValid && poleB.IsValid && middle.IsValid;
        }
        /// <summary>
        /// Keeps the part from half the domain maximum up to the maximum: a domain of [0, 4] yields
        /// the piece on [2, 4]. Returns null for non-curves.
        /// </summary>
        static Curve HalfOf(RhinoObject circle)
        {
            if (circle.Geometry is not Curve crv)
            {
                return null;
            }
            Interval domain = crv.Domain;
            return crv.Trim(domain.Max * 0.5, domain.Max);
        }
        /// <summary>
        /// Deletes whichever helpers exist; Guid.Empty or null means that helper was not created.
        /// </summary>
        static void Cleanup(RhinoDoc doc, RhinoObject sphere, RhinoObject circle, Guid halfId)
        {
            if (halfId != Guid.Empty)
            {
                doc.Objects.Delete(halfId, quiet: true);
            }
            if (circle is not null)
            {
                doc.Objects.Delete(circle, quiet: true);
            }
            if (sphere is not null)
            {
                doc.Objects.Delete(sphere, quiet: true);
            }
        }
        /// <summary>
        /// InvariantCulture keeps a period as the decimal separator, so commas only ever separate
        /// coordinates, as in W1.5,0,-2.
        /// </summary>
        static string W(Point3d pt)
        {
            return string.Format(CultureInfo.InvariantCulture, "W{0},{1},{2}", pt.X, pt.Y, pt.Z);
        }
        /// <summary>
        /// Raises values below MINIMUM to it: 3 becomes 6, while 9 stays 9.
        /// </summary>
        static int Clamp(int n_value)
        {
            return Math.Max(n_value, MINIMUM);
        }
    }
}
