// Stand-in for RhinoCommon's Rhino.Installation enum: the kinds of licence Rhino reports.
namespace Rhino
{
    public enum Installation
    {
        Undefined = 0,
        Commercial = 1,
        Educational = 2,
        EducationalLab = 3,
        NotForResale = 4,
        NotForResaleLab = 5,
        Beta = 6,
        BetaLab = 7,
        Evaluation = 8,
        Corporate = 9,
        EvaluationTimed = 10,
    }
}
