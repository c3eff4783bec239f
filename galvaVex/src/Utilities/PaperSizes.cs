using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace galvaVex.Utilities
{
  //the gadget's own library of sheet sizes, remembered in its ini

  /// <summary>One sheet: a name, its width across and height up, and the unit both are quoted in.</summary>
  internal class PaperSize
  {
    public string Name { get; set; }
    public double Across { get; set; }
    public double Down { get; set; }
    public string Unit { get; set; }

    public PaperSize(string s_name, double f_across, double f_down, string s_unit)
    {
      Name = s_name; Across = f_across; Down = f_down; Unit = s_unit;
    }

    /// <summary>Both dimensions with one decimal, in the invariant culture, as they are stored.</summary>
    public string AcrossText => Across.ToString("0.0", CultureInfo.InvariantCulture);
    public string DownText => Down.ToString("0.0", CultureInfo.InvariantCulture);

    /// <summary>An independent copy.</summary>
    public PaperSize Copy() => new PaperSize(Name, Across, Down, Unit);
  }

  /// <summary>The library itself: persistence in the gadget's ini, and the reading of a typed number,
  /// so '210.5' and '210,5' can both be read.</summary>
  internal static class PaperSizes
  {
    private const string SECTION = "layout_size";
    private const string KEY_NAMES = "sizenames";
    private const string KEY_SIZES = "sizes";

    /// <summary>Separates the records in both stored strings: a double colon occurs in no number, so a
    /// sheet name may hold commas and parentheses.</summary>
    private const string DELIMITER = "::";

    /// <summary>The seed library, written back whenever either stored string is missing or blank.</summary>
    private static readonly string SEED_NAMES = string.Join(DELIMITER,
      "A0 (841mm x 1189mm)", //(index 0)
      "A1 (594mm x 841mm)",
      "A2 (420mm x 594mm)",
      "A3 (297mm x 420mm)",
      "A4 (210mm x 297mm)",
      "Arch A(9\" x 12\")",
      "Arch B(12\" x 18\")",
      "Arch C(18\" x 24\")",
      "Arch D(24\" x 36\")");
    private static readonly string SEED_SIZES = string.Join(DELIMITER,
      "841.0,1189.0,mm",
      "594.0,841.0,mm",
      "420.0,594.0,mm",
      "297.0,420.0,mm",
      "210.0,297.0,mm",
      "9.0,12.0,in",
      "12.0,18.0,in",
      "18.0,24.0,in",
      "24.0,36.0,in");

    public static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    public static List<PaperSize> Load()
    {
      string s_ini = IniPath;
      // Names and sizes are two parallel lists, matched record by record by position.
      string s_names = UTL.GetSetting(s_ini, SECTION, KEY_NAMES, "");
      string s_sizes = UTL.GetSetting(s_ini, SECTION, KEY_SIZES, "");
      // Either string blank means the library is unusable, so both are replaced by the seed and
      // written back together.
      if (string.IsNullOrWhiteSpace(s_names) || string.IsNullOrWhiteSpace(s_sizes))
      {
        s_names = SEED_NAMES;
        s_sizes = SEED_SIZES;
        UTL.SaveSetting(s_ini, SECTION, KEY_NAMES, s_names);
        UTL.SaveSetting(s_ini, SECTION, KEY_SIZES, s_sizes);
      }

      var v_names = s_names.Split(new[] { DELIMITER }, StringSplitOptions.None);
      var v_sizes = s_sizes.Split(new[] { DELIMITER }, StringSplitOptions.None);
      var v_papers = new List<PaperSize>();
      // Mismatched counts keep only the records present in both lists; any extra at the end of the
      // longer list is ignored.
      int n_count = Math.Min(v_names.Length, v_sizes.Length);
      for (int i = 0; i < n_count; i++)
      {
        // A unit holding a comma would split into more than three parts and drop the record.
        var v_parts = v_sizes[i].Split(',');
        if (v_parts.Length != 3 || !Parse(v_parts[0], out double f_across) || !Parse(v_parts[1], out double f_down))
          continue; //corrupted record: dropped whole, never guessed at
        // The record would be lost if a name held the double colon, since it is the record
        // separator.
        v_papers.Add(new PaperSize((v_names[i] ?? "").Trim(), f_across, f_down, v_parts[2].Trim()));
      }
      return v_papers;
    }

    /// <summary>Writes names and sizes as two parallel strings, record for record.</summary>
    public static void Save(List<PaperSize> v_papers)
    {
      var v_names = new List<string>(v_papers.Count);
      var v_sizes = new List<string>(v_papers.Count);
      foreach (PaperSize p in v_papers)
      {
        v_names.Add(p.Name);
        // Dimensions are rounded to one decimal on save, so 210.55 is stored as 210.6 and comes
        // back so.
        v_sizes.Add(p.AcrossText + "," + p.DownText + "," + p.Unit);
      }
      string s_ini = IniPath;
      UTL.SaveSetting(s_ini, SECTION, KEY_NAMES, string.Join(DELIMITER, v_names));
      UTL.SaveSetting(s_ini, SECTION, KEY_SIZES, string.Join(DELIMITER, v_sizes));
    }

    /// <summary>Invariant first, since that is how everything here is written; current culture is the
    /// second attempt, for a locale that writes a decimal comma.</summary>
    public static bool Parse(string s_raw, out double f_value)
    {
      f_value = 0;
      if (string.IsNullOrWhiteSpace(s_raw)) return false;

      s_raw = s_raw.Trim();
      // Invariant first: under a decimal comma locale '210,5' fails here and is read on the second
      // attempt, while '210.5' never reaches the current culture.
      return double.TryParse(s_raw, NumberStyles.Float, CultureInfo.InvariantCulture, out f_value)
        || double.TryParse(s_raw, NumberStyles.Float, CultureInfo.CurrentCulture, out f_value);
    }
  }
}
