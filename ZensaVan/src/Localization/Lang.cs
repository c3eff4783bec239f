namespace ZensaVan.Localization;

/// <summary>
/// Language constants for ZensaVan.
/// </summary>
public static class Lang
{
    // English
    public const string en_US = "en-US";

    // Korean
    public const string ko_KR = "ko-KR";

    // Japanese
    public const string ja_JP = "ja-JP";

    // Chinese
    public const string zh_CN = "zh-CN"; // Simplified Chinese
    /// <summary>
    /// Chinese gets two codes because the region part is what tells the scripts apart here: zh-CN
    /// selects Simplified and zh-TW selects Traditional.
    /// </summary>
    public const string zh_TW = "zh-TW"; // Traditional Chinese

    // French
    public const string fr_FR = "fr-FR";

    // German
    public const string de_DE = "de-DE";

    // Italian
    public const string it_IT = "it-IT";

    // Spanish
    public const string es_ES = "es-ES";

    // Czech
    public const string cs_CZ = "cs-CZ";

    // Polish
    public const string pl_PL = "pl-PL";

    // Portuguese
    public const string pt_PT = "pt-PT"; // Portugal
    /// <summary>
    /// The constant names use underscores because C# identifiers cannot contain hyphens, but the
    /// values keep the hyphenated culture-name form.
    /// </summary>
    public const string pt_BR = "pt-BR"; // Brazil

    // Russian
    public const string ru_RU = "ru-RU";
}
