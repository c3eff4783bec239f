/*
 * Gates every derived Grasshopper component behind a license check. SolveInstance is sealed: on
 * each call it tests Licensed and only then forwards to the abstract Solve that subclasses
 * implement. When the check fails, the call returns without output. The error message is attached
 * once per solution, using the _reported flag that BeforeSolveInstance clears before each run.
 */
using Grasshopper.Kernel;
using Rhino.ApplicationSettings;
using Rhino;

namespace galvaVex.GH;

/// <summary>
/// galvaVex 컴포넌트 베이스. 라이선스 확인을 상속된 모든 컴포넌트에 일괄
/// 적용한다. 베이스의 SolveInstance 를 sealed 로 막고 본문은 Solve 하나로 강제한다.
/// </summary>
public abstract class GadgetComponent : GH_Component
{
    private const string EVALUATION = "galvaVex is not working on evaluation version.";

    /// <summary>
    /// Set after the first error so that the message is not repeated for every data iteration
    /// within one solution.
    /// </summary>
    private bool _reported;

    protected GadgetComponent(
        string s_name,
        string s_nickname,
        string s_description,
        string s_category,
        string s_subCategory)
        : base(s_name, s_nickname, s_description, s_category, s_subCategory)
    {
    }

    protected override void BeforeSolveInstance()
    {
        base.BeforeSolveInstance();
        _reported = false;
    }

    protected sealed override void SolveInstance(IGH_DataAccess DA)
    {
        // Licensed reads RhinoApp state on every call, so a change in license status shows up on
        // the next solve.
        if (!Licensed)
        {
            if (!_reported)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, EVALUATION);
                _reported = true;
            }

            return;
        }

        Solve(DA);
    }

    /// <summary>정식 라이선스 또는 Cloud Zoo 노드에서만 통과.</summary>
    private static bool Licensed
    {
        get
        {
            // Either a validated license or a Cloud Zoo node is required before the installation
            // type is even looked at.
            if (!RhinoApp.IsLicenseValidated && !RhinoApp.IsCloudZooNode)
            {
                return false;
            }

            // Only the installation types listed here pass; every other type yields false, even
            // when the license is validated.
            return RhinoApp.InstallationType switch
            {
                Installation.Commercial
                    or Installation.Educational
                    or Installation.EducationalLab
                    or Installation.NotForResale
                    or Installation.NotForResaleLab
                    or Installation.Beta
                    or Installation.BetaLab => true,
                _ => false,
            };
        }
    }

    protected abstract void Solve(IGH_DataAccess DA);
}
