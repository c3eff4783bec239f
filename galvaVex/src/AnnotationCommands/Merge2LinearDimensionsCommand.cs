/*
 * Asks the user for two linear dimensions, checks that their dimension lines run in the same or
 * opposite direction, and replaces both with one linear dimension spanning the two reference
 * points farthest apart. Positions are compared by projecting all four extension points onto a
 * plane built from the first dimension. As a result, the merged dimension line passes where the
 * first one's did, and the second dimension's line position plays no part. The new dimension takes
 * the first dimension's style, scale and object attributes. The originals are deleted only after
 * the new one has been added.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.AnnotationCommands
{
    /// <summary>
    /// Merges two parallel linear dimensions into one that runs between
    /// the outermost of their four reference points.
    /// </summary>
    public class Merge2LinearDimensionsCommand : Command
    {
        /// <summary>
        /// Stores this object in the static Instance and registers the strings that RunCommand
        /// later looks up by key.
        /// </summary>
        public Merge2LinearDimensionsCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static Merge2LinearDimensionsCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "Merge2LinearDimensions";

        private readonly Localizer L = Localizer.Create();

        void RegisterLocalization()
        {
            L.RegSTR("Select first", new[]
            {
                ("en-US", "Select first linear dimension."),
                ("ko-KR", "첫 번째 길이 치수를 선택하세요."),
                ("ja-JP", "最初の長さ寸法を選択してください。"),
                ("zh-CN", "选取第一个线性标注。"),
                ("zh-TW", "選取第一個線性標註。"),
                ("fr-FR", "Sélectionnez la première cote linéaire."),
                ("de-DE", "Erste lineare Bemaßung wählen."),
                ("it-IT", "Selezionare la prima quota lineare."),
                ("es-ES", "Seleccione la primera cota lineal."),
                ("cs-CZ", "Vyberte první lineární kótu."),
                ("pl-PL", "Wybierz pierwszy wymiar liniowy."),
                ("pt-PT", "Selecione a primeira cota linear."),
                ("pt-BR", "Selecione a primeira cota linear."),
                ("ru-RU", "Выберите первый линейный размер.")
            });
            L.RegSTR("Select second", new[]
            {
                ("en-US", "Select second linear dimension."),
                ("ko-KR", "두 번째 길이 치수를 선택하세요."),
                ("ja-JP", "2番目の長さ寸法を選択してください。"),
                ("zh-CN", "选取第二个线性标注。"),
                ("zh-TW", "選取第二個線性標註。"),
                ("fr-FR", "Sélectionnez la deuxième cote linéaire."),
                ("de-DE", "Zweite lineare Bemaßung wählen."),
                ("it-IT", "Selezionare la seconda quota lineare."),
                ("es-ES", "Seleccione la segunda cota lineal."),
                ("cs-CZ", "Vyberte druhou lineární kótu."),
                ("pl-PL", "Wybierz drugi wymiar liniowy."),
                ("pt-PT", "Selecione a segunda cota linear."),
                ("pt-BR", "Selecione a segunda cota linear."),
                ("ru-RU", "Выберите второй линейный размер.")
            });
            L.RegSTR("Not same direction", new[]
            {
                ("en-US", "Dimensions are not in same direction."),
                ("ko-KR", "치수들이 같은 방향에 놓여있지 않습니다."),
                ("ja-JP", "寸法が同じ方向にありません。"),
                ("zh-CN", "标注方向不一致。"),
                ("zh-TW", "標註方向不一致。"),
                ("fr-FR", "Les cotes ne sont pas dans la même direction."),
                ("de-DE", "Die Bemaßungen haben nicht dieselbe Richtung."),
                ("it-IT", "Le quote non hanno la stessa direzione."),
                ("es-ES", "Las cotas no tienen la misma dirección."),
                ("cs-CZ", "Kóty nemají stejný směr."),
                ("pl-PL", "Wymiary nie mają tego samego kierunku."),
                ("pt-PT", "As cotas não têm a mesma direção."),
                ("pt-BR", "As cotas não têm a mesma direção."),
                ("ru-RU", "Размеры направлены не в одну сторону.")
            });
        }

        /// <summary>
        /// Limit in degrees for treating two dimension lines as parallel; at 1e-6 degrees,
        /// dimensions drawn at even slightly different angles are refused.
        /// </summary>
        const double ANGLE_TOLERANCE_DEGREES = 1.0e-6;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Guid.Empty lets any linear dimension be picked first; the second pick excludes the
            // first object's id, so one dimension cannot be chosen twice.
            var first = Pick(L.STR("Select first"), Guid.Empty);
            if (first == null) return Result.Cancel;

            var second = Pick(L.STR("Select second"), first.ObjectId);
            if (second == null) return Result.Cancel;

            var d1 = first.Geometry() as LinearDimension;
            var d2 = second.Geometry() as LinearDimension;
            if (d1 == null || d2 == null) return Result.Failure;

            // Of the six points, the first two are the extension reference points that get merged,
            // and the next two are the ends of the dimension line, whose difference gives its
            // direction.
            if (!d1.Get3dPoints(out var a1, out var a2, out var level1, out var level1End, out _, out _))
                return Result.Failure;
            if (!d2.Get3dPoints(out var b1, out var b2, out var level2, out var level2End, out _, out _))
                return Result.Failure;

            var axis1 = level1 - level1End;
            var axis2 = level2 - level2End;
            // Unitize returns false for a zero-length vector, so a dimension whose line ends
            // coincide stops here with Failure.
            if (!axis1.Unitize() || !axis2.Unitize()) return Result.Failure;

            // VectorAngle gives radians in 0 to π; accepting near 0 or near 180 degrees lets a
            // dimension drawn right-to-left merge with one drawn left-to-right.
            double angle = Vector3d.VectorAngle(axis1, axis2) * 180 / Math.PI;
            if (!(angle < ANGLE_TOLERANCE_DEGREES || Math.Abs(angle - 180) < ANGLE_TOLERANCE_DEGREES))
            {
                RhinoApp.WriteLine(L.STR("Not same direction"));
                return Result.Nothing;
            }

            // Plane has its +X along the dim line and +Y toward the first
            // extension point. Projecting onto XAxis gives the position
            // along the dim without needing a Transform.
            var plane = new Plane(level1, level1End, a1);
            // Three collinear points, such as an extension point lying on the dimension line
            // itself, give an invalid plane and end with Failure.
            if (!plane.IsValid) return Result.Failure;

            // Both extremes start at the first point, and all four points are then scanned; strict
            // comparisons keep the earlier point on ties. Example: along-values 0, 10, 3, 15 for
            // a1, a2, b1, b2 give lo = a1 and hi = b2.
            var reference = new[] { a1, a2, b1, b2 };
            var lo = reference[0];
            var hi = reference[0];
            double loAlong = Along(plane, reference[0]);
            double hiAlong = loAlong;

            foreach (var p in reference)
            {
                double along = Along(plane, p);
                if (along < loAlong)
                {
                    loAlong = along;
                    lo = p;
                }
                if (along > hiAlong)
                {
                    hiAlong = along;
                    hi = p;
                }
            }

            // The third argument is a point on the dimension line; passing level1 keeps the merged
            // line where the first dimension's line was.
            var merged = LinearDimension.FromPoints(lo, hi, level1);
            if (merged == null) return Result.Failure;

            merged.DimensionStyleId = d1.DimensionStyleId;
            merged.DimensionScale = d1.DimensionScale;

            // Copies of the first object's attributes put the new dimension on the same layer with
            // the same object settings.
            var attributes = first.Object().Attributes.Duplicate();
            if (doc.Objects.AddLinearDimension(merged, attributes) == Guid.Empty)
                return Result.Failure;

            // Deleting only after a successful add leaves both originals in place when the add
            // fails; true is the quiet flag.
            doc.Objects.Delete(first.Object(), true);
            doc.Objects.Delete(second.Object(), true);
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Returns null for a cancel or any other non-success result, so RunCommand can stop with
        /// Cancel.
        /// </summary>
        ObjRef Pick(string prompt, Guid exclude)
        {
            var go = new LinearDimensionGetter(exclude);
            go.SetCommandPrompt(prompt);
            go.GeometryFilter = ObjectType.Annotation;
            go.Get();
            return go.CommandResult() != Result.Success ? null : go.Object(0);
        }

        /// <summary>
        /// Dot product of the offset from the origin with the unit X axis, giving a signed distance
        /// along the dimension line. Example: origin (0,0,0), X axis (1,0,0) and point (4,7,0) give
        /// 4.
        /// </summary>
        static double Along(Plane plane, Point3d point) => (point - plane.Origin) * plane.XAxis;

        class LinearDimensionGetter : GetObject
        {
            private readonly Guid _exclude;

            public LinearDimensionGetter(Guid exclude) => _exclude = exclude;

            public override bool CustomGeometryFilter(
                Rhino.DocObjects.RhinoObject rhObject,
                GeometryBase geometry,
                ComponentIndex componentIndex)
            {
                // A null object compares unequal to any Guid and falls through to the geometry
                // test; Guid.Empty excludes nothing.
                if (rhObject?.Id == _exclude) return false;
                return geometry is LinearDimension;
            }
        }
    }
}
