/*
 * Describes this assembly to Grasshopper: display name, icon, description, a fixed identifier and
 * author details. The version text comes from the assembly's own attributes rather than a
 * constant.
 */
using System;
using System.Drawing;
using System.Reflection;
using Grasshopper.Kernel;

namespace galvaVex.GH;

public class galvaVexComponents_Plugin : GH_AssemblyInfo
{
    public override string Name => "galvaVex";
    /// <summary>
    /// Res.ProjectIcon returns null when the icon resource is missing, so no icon is shown in that
    /// case.
    /// </summary>
    public override Bitmap Icon => Res.ProjectIcon();
    public override string Description => "Grasshopper components for galvaVex";
    public override Guid Id => new("640f2789-2e10-42b2-8247-95387ae69fe1");
    public override string AuthorName => "Ixsadex Zennelia (PelviVia)";
    public override string AuthorContact => "info@pelvivia.com";

    /// <summary>
    /// The informational version attribute is preferred because it can carry a suffix; when it is
    /// absent, the numeric assembly version is used instead.
    /// </summary>
    public override string Version => typeof(galvaVexComponents_Plugin)
        .Assembly
        .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
        ?.InformationalVersion
        ?? typeof(galvaVexComponents_Plugin).Assembly.GetName().Version.ToString();
}
