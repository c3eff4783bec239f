/*
 * Builds the rendering panel's shared string table and icon loader. A static constructor fills one
 * Localizer with English keys, each mapped to texts for fourteen culture codes. Two methods turn
 * embedded SVG resources into Eto icons. ReadSvgResource searches the manifest resources of this
 * class's assembly and of the entry assembly for a name match and returns the SVG text, or an
 * empty string if nothing matches. LoadIcon builds on it: it first checks a thread-safe cache
 * keyed by name, size and the host's dark-mode flag. On a miss it reads the SVG, puts a black or
 * white stroke color into a {0} placeholder, asks Rhino to build the icon and caches any non-null
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Eto.Drawing;
using ZensaVan.Localization;
using Rhino;

namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// Localization helper for RenderingPanel plugin
    /// </summary>
    public static class GL
    {
        /// <summary>
        /// Created when the class is first used, before the static constructor body runs, so
        /// RegisterLocalization always finds it set. It is public, so other code reads translated
        /// text through this same instance. The first argument passed to each RegSTR call below is
        /// the key callers look up by; in these entries it equals the en-US text.
        /// </summary>
        public static readonly Localizer L = Localizer.Create();
        /// <summary>
        /// Holds icons built by LoadIcon, keyed by resource name, pixel size and the dark-mode
        /// flag, so each theme gets its own entry. ConcurrentDictionary lets LoadIcon run on
        /// several threads without an explicit lock. Nothing in this class removes entries, so a
        /// built icon stays cached for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Icon> _iconCache = new ConcurrentDictionary<string, Icon>();

        /// <summary>
        /// The runtime runs a static constructor once, before the first access to any static
        /// member. Reading GL.L, calling ReadSvgResource or calling LoadIcon therefore registers
        /// every string below first. If registration throws, the type fails to initialize, and each
        /// later use of GL throws TypeInitializationException.
        /// </summary>
        static GL()
        {
            // Static field initializers run before this body, so L and the icon cache already
            // exist when registration starts. All strings are loaded here in one pass, so nothing
            // else in this class has to check whether registration has happened.
            RegisterLocalization();
        }

        /// <summary>
        /// Register all localization strings for the RenderingPanel plugin
        /// </summary>
        private static void RegisterLocalization()
        {
            // Window Title
            L.RegSTR("Rendering Panel", new (string, string)[]
            {
                ("en-US", "Render - galvaVex"),
                ("ko-KR", "Render - galvaVex"),
                ("ja-JP", "Render - galvaVex"),
                ("zh-CN", "Render - galvaVex"),
                ("zh-TW", "Render - galvaVex"),
                ("fr-FR", "Render - galvaVex"),
                ("de-DE", "Render - galvaVex"),
                ("it-IT", "Render - galvaVex"),
                ("es-ES", "Render - galvaVex"),
                ("cs-CZ", "Render - galvaVex"),
                ("pl-PL", "Render - galvaVex"),
                ("pt-PT", "Render - galvaVex"),
                ("pt-BR", "Render - galvaVex"),
                ("ru-RU", "Render - galvaVex")
            });

            // Background
            L.RegSTR("Background", new (string, string)[]
            {
                ("en-US", "Background"),
                ("ko-KR", "배경"),
                ("ja-JP", "背景"),
                ("zh-CN", "背景"),
                ("zh-TW", "背景"),
                ("fr-FR", "Arrière-plan"),
                ("de-DE", "Hintergrund"),
                ("it-IT", "Sfondo"),
                ("es-ES", "Fondo"),
                ("cs-CZ", "Pozadí"),
                ("pl-PL", "Tło"),
                ("pt-PT", "Fundo"),
                ("pt-BR", "Fundo"),
                ("ru-RU", "Фон")
            });

            // Lighting
            L.RegSTR("Lighting", new (string, string)[]
            {
                ("en-US", "Lighting"),
                ("ko-KR", "조명"),
                ("ja-JP", "照明"),
                ("zh-CN", "照明"),
                ("zh-TW", "照明"),
                ("fr-FR", "Éclairage"),
                ("de-DE", "Beleuchtung"),
                ("it-IT", "Illuminazione"),
                ("es-ES", "Iluminación"),
                ("cs-CZ", "Osvětlení"),
                ("pl-PL", "Oświetlenie"),
                ("pt-PT", "Iluminação"),
                ("pt-BR", "Iluminação"),
                ("ru-RU", "Освещение")
            });

            // Ground Plane
            L.RegSTR("Ground Plane", new (string, string)[]
            {
                ("en-US", "Ground Plane"),
                ("ko-KR", "지반면"),
                ("ja-JP", "グランドプレーン"),
                ("zh-CN", "地平面"),
                ("zh-TW", "地平面"),
                ("fr-FR", "Plan de sol"),
                ("de-DE", "Bodenebene"),
                ("it-IT", "Piano di terra"),
                ("es-ES", "Plano del suelo"),
                ("cs-CZ", "Základní rovina"),
                ("pl-PL", "Płaszczyzna gruntu"),
                ("pt-PT", "Plano do solo"),
                ("pt-BR", "Plano do solo"),
                ("ru-RU", "Плоскость земли")
            });

            // Advanced Settings
            L.RegSTR("Dithering and Color Adjustment", new (string, string)[]
            {
                ("en-US", "Dithering and Color Adjustment"),
                ("ko-KR", "디더링과 색 조정"),
                ("ja-JP", "ディザリングと色調整"),
                ("zh-CN", "抖动与颜色调整"),
                ("zh-TW", "抖動與顏色調整"),
                ("fr-FR", "Tramage et ajustement des couleurs"),
                ("de-DE", "Dithering und Farbanpassung"),
                ("it-IT", "Dithering e regolazione colore"),
                ("es-ES", "Tramado y ajuste de color"),
                ("cs-CZ", "Rozptylování a úprava barev"),
                ("pl-PL", "Dithering i korekcja kolorów"),
                ("pt-PT", "Dithering e ajuste de cor"),
                ("pt-BR", "Dithering e ajuste de cor"),
                ("ru-RU", "Дизеринг и цветокоррекция")
            });

            // Shadow
            L.RegSTR("Shadow", new (string, string)[]
            {
                ("en-US", "Shadow"),
                ("ko-KR", "그림자"),
                ("ja-JP", "影"),
                ("zh-CN", "阴影"),
                ("zh-TW", "陰影"),
                ("fr-FR", "Ombre"),
                ("de-DE", "Schatten"),
                ("it-IT", "Ombra"),
                ("es-ES", "Sombra"),
                ("cs-CZ", "Stín"),
                ("pl-PL", "Cień"),
                ("pt-PT", "Sombra"),
                ("pt-BR", "Sombra"),
                ("ru-RU", "Тень")
            });

            // Rhino Render Advanced Settings
            L.RegSTR("Rhino Render Advanced Settings", new (string, string)[]
            {
                ("en-US", "Rhino Render Advanced Settings"),
                ("ko-KR", "Rhino Render 고급 설정"),
                ("ja-JP", "Rhino Render 詳細設定"),
                ("zh-CN", "Rhino Render 高级设置"),
                ("zh-TW", "Rhino Render 進階設定"),
                ("fr-FR", "Paramètres avancés de Rhino Render"),
                ("de-DE", "Erweiterte Rhino Render-Einstellungen"),
                ("it-IT", "Impostazioni avanzate di Rhino Render"),
                ("es-ES", "Configuración avanzada de Rhino Render"),
                ("cs-CZ", "Upřesňující nastavení Rhino Render"),
                ("pl-PL", "Ustawienia zaawansowane Rhino Render"),
                ("pt-PT", "Definições avançadas do Rhino Render"),
                ("pt-BR", "Definições avançadas do Rhino Render"),
                ("ru-RU", "Расширенные настройки Rhino Render")
            });

            // ViewCapture To
            L.RegSTR("ViewCapture To", new (string, string)[]
            {
                ("en-US", "ViewCapture To"),
                ("ko-KR", "뷰 캡처"),
                ("ja-JP", "キャプチャ先"),
                ("zh-CN", "捕获到"),
                ("zh-TW", "擷取至"),
                ("fr-FR", "Capturer vers"),
                ("de-DE", "Erfassen nach"),
                ("it-IT", "Cattura in"),
                ("es-ES", "Capturar a"),
                ("cs-CZ", "Zachytit do"),
                ("pl-PL", "Przechwyć do"),
                ("pt-PT", "Capturar para"),
                ("pt-BR", "Capturar para"),
                ("ru-RU", "Снимок в")
            });



            // Display mode group header
            L.RegSTR("Display mode", new (string, string)[]
            {
                ("en-US", "Display mode"),
                ("ko-KR", "디스플레이 모드"),
                ("ja-JP", "表示モード"),
                ("zh-CN", "显示模式"),
                ("zh-TW", "顯示模式"),
                ("fr-FR", "Mode d'affichage"),
                ("de-DE", "Darstellungsmodus"),
                ("it-IT", "Modalità di visualizzazione"),
                ("es-ES", "Modo de visualización"),
                ("cs-CZ", "Režim zobrazení"),
                ("pl-PL", "Tryb wyświetlania"),
                ("pt-PT", "Modo de visualização"),
                ("pt-BR", "Modo de visualização"),
                ("ru-RU", "Режим отображения")
            });
            // Background type - Solid
            L.RegSTR("Solid", new (string, string)[]
            {
                ("en-US", "Solid"),
                ("ko-KR", "단색 "),
                ("ja-JP", "単色"),
                ("zh-CN", "纯色"),
                ("zh-TW", "純色"),
                ("fr-FR", "Uni"),
                ("de-DE", "Einfarbig"),
                ("it-IT", "Tinta unita"),
                ("es-ES", "Color sólido"),
                ("cs-CZ", "Plná barva"),
                ("pl-PL", "Jednolity"),
                ("pt-PT", "Cor sólida"),
                ("pt-BR", "Cor sólida"),
                ("ru-RU", "Сплошной")
            });

            // Background type - Gradient
            L.RegSTR("Gradient", new (string, string)[]
            {
                ("en-US", "Gradient"),
                ("ko-KR", "그라디언트 "),
                ("ja-JP", "グラデーション"),
                ("zh-CN", "渐变"),
                ("zh-TW", "漸層"),
                ("fr-FR", "Dégradé"),
                ("de-DE", "Verlauf"),
                ("it-IT", "Gradiente"),
                ("es-ES", "Degradado"),
                ("cs-CZ", "Přechod"),
                ("pl-PL", "Gradient"),
                ("pt-PT", "Gradiente"),
                ("pt-BR", "Gradiente"),
                ("ru-RU", "Градиент")
            });

            // Environment type - Environment360 (VisibleBackgroundEnvironment)
            L.RegSTR("360 Env", new (string, string)[]
            {
                ("en-US", "360 Env"),
                ("ko-KR", "360도 환경"),
                ("ja-JP", "360環境"),
                ("zh-CN", "360 环境"),
                ("zh-TW", "360 環境"),
                ("fr-FR", "Env. 360"),
                ("de-DE", "360-Umgebung"),
                ("it-IT", "Ambiente 360"),
                ("es-ES", "Entorno 360"),
                ("cs-CZ", "Prostředí 360"),
                ("pl-PL", "Otoczenie 360"),
                ("pt-PT", "Ambiente 360"),
                ("pt-BR", "Ambiente 360"),
                ("ru-RU", "Окружение 360")
            });

            // Environment type - Sun
            L.RegSTR("Sun", new (string, string)[]
            {
                ("en-US", "Sun"),
                ("ko-KR", "태양"),
                ("ja-JP", "太陽"),
                ("zh-CN", "太阳"),
                ("zh-TW", "太陽"),
                ("fr-FR", "Soleil"),
                ("de-DE", "Sonne"),
                ("it-IT", "Sole"),
                ("es-ES", "Sol"),
                ("cs-CZ", "Slunce"),
                ("pl-PL", "Słońce"),
                ("pt-PT", "Sol"),
                ("pt-BR", "Sol"),
                ("ru-RU", "Солнце")
            });


            // Settings label
            L.RegSTR("Settings", new (string, string)[]
            {
                ("en-US", "Settings"),
                ("ko-KR", "설정"),
                ("ja-JP", "設定"),
                ("zh-CN", "设置"),
                ("zh-TW", "設定"),
                ("fr-FR", "Paramètres"),
                ("de-DE", "Einstellungen"),
                ("it-IT", "Impostazioni"),
                ("es-ES", "Configuración"),
                ("cs-CZ", "Nastavení"),
                ("pl-PL", "Ustawienia"),
                ("pt-PT", "Definições"),
                ("pt-BR", "Definições"),
                ("ru-RU", "Настройки")
            });

            // Environment control type - Manual
            L.RegSTR("Manual Control", new (string, string)[]
            {
                ("en-US", "Manual Control"),
                ("ko-KR", "수동 조정"),
                ("ja-JP", "手動制御"),
                ("zh-CN", "手动控制"),
                ("zh-TW", "手動控制"),
                ("fr-FR", "Contrôle manuel"),
                ("de-DE", "Manuelle Steuerung"),
                ("it-IT", "Controllo manuale"),
                ("es-ES", "Control manual"),
                ("cs-CZ", "Ruční ovládání"),
                ("pl-PL", "Sterowanie ręczne"),
                ("pt-PT", "Controlo manual"),
                ("pt-BR", "Controlo manual"),
                ("ru-RU", "Ручное управление")
            });

            // Azimuth
            L.RegSTR("Azimuth", new (string, string)[]
            {
                ("en-US", "Azimuth"),
                ("ko-KR", "방위각"),
                ("ja-JP", "方位角"),
                ("zh-CN", "方位角"),
                ("zh-TW", "方位角"),
                ("fr-FR", "Azimut"),
                ("de-DE", "Azimut"),
                ("it-IT", "Azimut"),
                ("es-ES", "Azimut"),
                ("cs-CZ", "Azimut"),
                ("pl-PL", "Azymut"),
                ("pt-PT", "Azimute"),
                ("pt-BR", "Azimute"),
                ("ru-RU", "Азимут")
            });

            // Altitude
            L.RegSTR("Altitude", new (string, string)[]
            {
                ("en-US", "Altitude"),
                ("ko-KR", "고도각"),
                ("ja-JP", "高度角"),
                ("zh-CN", "高度角"),
                ("zh-TW", "高度角"),
                ("fr-FR", "Altitude"),
                ("de-DE", "Höhe"),
                ("it-IT", "Altitudine"),
                ("es-ES", "Altitud"),
                ("cs-CZ", "Výška"),
                ("pl-PL", "Wysokość"),
                ("pt-PT", "Altitude"),
                ("pt-BR", "Altitude"),
                ("ru-RU", "Высота")
            });

            // Skylight
            L.RegSTR("Skylight ", new (string, string)[]
            {
                ("en-US", "Skylight "),
                ("ko-KR", "천공광 "),
                ("ja-JP", "天空光 "),
                ("zh-CN", "天光 "),
                ("zh-TW", "天光 "),
                ("fr-FR", "Lumière du ciel "),
                ("de-DE", "Himmelslicht "),
                ("it-IT", "Luce del cielo "),
                ("es-ES", "Luz del cielo "),
                ("cs-CZ", "Světlo oblohy "),
                ("pl-PL", "Światło nieba "),
                ("pt-PT", "Luz do céu "),
                ("pt-BR", "Luz do céu "),
                ("ru-RU", "Свет неба ")
            });

            // Intensity
            L.RegSTR("Intensity", new (string, string)[]
            {
                ("en-US", "Intensity"),
                ("ko-KR", "강도"),
                ("ja-JP", "強度"),
                ("zh-CN", "强度"),
                ("zh-TW", "強度"),
                ("fr-FR", "Intensité"),
                ("de-DE", "Intensität"),
                ("it-IT", "Intensità"),
                ("es-ES", "Intensidad"),
                ("cs-CZ", "Intenzita"),
                ("pl-PL", "Intensywność"),
                ("pt-PT", "Intensidade"),
                ("pt-BR", "Intensidade"),
                ("ru-RU", "Интенсивность")
            });

            // Lights
            L.RegSTR("Lights", new (string, string)[]
            {
                ("en-US", "Lights"),
                ("ko-KR", "조명"),
                ("ja-JP", "ライト"),
                ("zh-CN", "灯光"),
                ("zh-TW", "燈光"),
                ("fr-FR", "Lumières"),
                ("de-DE", "Lichter"),
                ("it-IT", "Luci"),
                ("es-ES", "Luces"),
                ("cs-CZ", "Světla"),
                ("pl-PL", "Światła"),
                ("pt-PT", "Luzes"),
                ("pt-BR", "Luzes"),
                ("ru-RU", "Источники света")
            });



            // File Selection Dialog Titles
            L.RegSTR("Select a Background Image", new (string, string)[]
            {
                ("en-US", "Select a Background Image"),
                ("ko-KR", "배경 이미지를 선택해 주세요"),
                ("ja-JP", "背景画像を選択"),
                ("zh-CN", "选择背景图像"),
                ("zh-TW", "選取背景影像"),
                ("fr-FR", "Sélectionnez une image d'arrière-plan"),
                ("de-DE", "Hintergrundbild wählen"),
                ("it-IT", "Selezionare un'immagine di sfondo"),
                ("es-ES", "Seleccione una imagen de fondo"),
                ("cs-CZ", "Vyberte obrázek pozadí"),
                ("pl-PL", "Wybierz obraz tła"),
                ("pt-PT", "Selecione uma imagem de fundo"),
                ("pt-BR", "Selecione uma imagem de fundo"),
                ("ru-RU", "Выберите фоновое изображение")
            });

            // This key and the next differ only in their last word. A caller must pass the full
            // English text to get the right one of the pair, because the whole string is the key.
            L.RegSTR("Custom Environment for Reflection", new (string, string)[]
            {
                ("en-US", "Custom Environment for Reflection"),
                ("ko-KR", "반사용 사용자 지정 환경"),
                ("ja-JP", "反射用のカスタム環境"),
                ("zh-CN", "反射使用自定义环境"),
                ("zh-TW", "反射使用自訂環境"),
                ("fr-FR", "Environnement personnalisé pour la réflexion"),
                ("de-DE", "Eigene Umgebung für Reflexion"),
                ("it-IT", "Ambiente personalizzato per la riflessione"),
                ("es-ES", "Entorno personalizado para reflejos"),
                ("cs-CZ", "Vlastní prostředí pro odrazy"),
                ("pl-PL", "Własne otoczenie dla odbić"),
                ("pt-PT", "Ambiente personalizado para reflexos"),
                ("pt-BR", "Ambiente personalizado para reflexos"),
                ("ru-RU", "Своё окружение для отражений")
            });

            // Pairs with the reflection entry above. Most translations change only the purpose
            // word between the two (for example reflejos/iluminación in es-ES), so rewording one
            // entry without the other makes the pair read unevenly in that language.
            L.RegSTR("Custom Environment for Lighting", new (string, string)[]
            {
                ("en-US", "Custom Environment for Lighting"),
                ("ko-KR", "조명용 사용자 지정 환경"),
                ("ja-JP", "照明用のカスタム環境"),
                ("zh-CN", "照明使用自定义环境"),
                ("zh-TW", "照明使用自訂環境"),
                ("fr-FR", "Environnement personnalisé pour l'éclairage"),
                ("de-DE", "Eigene Umgebung für Beleuchtung"),
                ("it-IT", "Ambiente personalizzato per l'illuminazione"),
                ("es-ES", "Entorno personalizado para iluminación"),
                ("cs-CZ", "Vlastní prostředí pro osvětlení"),
                ("pl-PL", "Własne otoczenie dla oświetlenia"),
                ("pt-PT", "Ambiente personalizado para iluminação"),
                ("pt-BR", "Ambiente personalizado para iluminação"),
                ("ru-RU", "Своё окружение для освещения")
            });

            // On/Off State Labels for Sun/Ground toggles
            L.RegSTR("On", new (string, string)[]
            {
                ("en-US", "On"),
                ("ko-KR", "켜기"),
                ("ja-JP", "オン"),
                ("zh-CN", "开"),
                ("zh-TW", "開"),
                ("fr-FR", "Activé"),
                ("de-DE", "Ein"),
                ("it-IT", "Attivo"),
                ("es-ES", "Activado"),
                ("cs-CZ", "Zap."),
                ("pl-PL", "Wł."),
                ("pt-PT", "Ligado"),
                ("pt-BR", "Ligado"),
                ("ru-RU", "Вкл.")
            });

            



            // Ground Card Content
            L.RegSTR("Show shadows only", new (string, string)[]
            {
                ("en-US", "Show shadows only"),
                ("ko-KR", "그림자만 표시"),
                ("ja-JP", "影のみ表示"),
                ("zh-CN", "仅显示阴影"),
                ("zh-TW", "僅顯示陰影"),
                ("fr-FR", "Afficher les ombres uniquement"),
                ("de-DE", "Nur Schatten anzeigen"),
                ("it-IT", "Mostra solo le ombre"),
                ("es-ES", "Mostrar solo sombras"),
                ("cs-CZ", "Zobrazit pouze stíny"),
                ("pl-PL", "Pokaż tylko cienie"),
                ("pt-PT", "Mostrar apenas sombras"),
                ("pt-BR", "Mostrar apenas sombras"),
                ("ru-RU", "Только тени")
            });

            // The key is the en-US text. If the English wording changes, the key and every
            // caller's lookup string must change together, or the lookup no longer finds this
            // entry.
            L.RegSTR("Use a material", new (string, string)[]
            {
                ("en-US", "Use a material"),
                ("ko-KR", "재질 사용"),
                ("ja-JP", "マテリアルを使用"),
                ("zh-CN", "使用材质"),
                ("zh-TW", "使用材質"),
                ("fr-FR", "Utiliser un matériau"),
                ("de-DE", "Material verwenden"),
                ("it-IT", "Usa un materiale"),
                ("es-ES", "Usar un material"),
                ("cs-CZ", "Použít materiál"),
                ("pl-PL", "Użyj materiału"),
                ("pt-PT", "Usar um material"),
                ("pt-BR", "Usar um material"),
                ("ru-RU", "Использовать материал")
            });

            // The ko-KR and Chinese texts here use the same noun as "Use a material" above (재질,
            // 材质/材質). Editing that word in one entry alone would make the two ground-material
            // labels use different terms.
            L.RegSTR("Default Material", new (string, string)[]
            {
                ("en-US", "Default Material"),
                ("ko-KR", "기본 재질"),
                ("ja-JP", "デフォルトマテリアル"),
                ("zh-CN", "默认材质"),
                ("zh-TW", "預設材質"),
                ("fr-FR", "Matériau par défaut"),
                ("de-DE", "Standardmaterial"),
                ("it-IT", "Materiale predefinito"),
                ("es-ES", "Material predeterminado"),
                ("cs-CZ", "Výchozí materiál"),
                ("pl-PL", "Materiał domyślny"),
                ("pt-PT", "Material predefinido"),
                ("pt-BR", "Material predefinido"),
                ("ru-RU", "Материал по умолчанию")
            });

            // Dithering and Color Advanced Setting
            L.RegSTR("Gamma", new (string, string)[]
            {
                ("en-US", "Gamma"),
                ("ko-KR", "감마"),
                ("ja-JP", "ガンマ"),
                ("zh-CN", "伽玛"),
                ("zh-TW", "伽瑪"),
                ("fr-FR", "Gamma"),
                ("de-DE", "Gamma"),
                ("it-IT", "Gamma"),
                ("es-ES", "Gamma"),
                ("cs-CZ", "Gama"),
                ("pl-PL", "Gamma"),
                ("pt-PT", "Gama"),
                ("pt-BR", "Gama"),
                ("ru-RU", "Гамма")
            });

            // Registered in the dithering and color group next to "Gamma". The key is the full
            // sentence-case phrase, so a caller that capitalizes it differently passes a different
            // string from the one registered here.
            L.RegSTR("Use linear workflow", new (string, string)[]
            {
                ("en-US", "Use linear workflow"),
                ("ko-KR", "선형 워크플로우 사용"),
                ("ja-JP", "リニアワークフローを使用"),
                ("zh-CN", "使用线性工作流程"),
                ("zh-TW", "使用線性工作流程"),
                ("fr-FR", "Utiliser le flux de travail linéaire"),
                ("de-DE", "Linearen Workflow verwenden"),
                ("it-IT", "Usa flusso di lavoro lineare"),
                ("es-ES", "Usar flujo de trabajo lineal"),
                ("cs-CZ", "Použít lineární pracovní postup"),
                ("pl-PL", "Użyj liniowego przepływu pracy"),
                ("pt-PT", "Usar fluxo de trabalho linear"),
                ("pt-BR", "Usar fluxo de trabalho linear"),
                ("ru-RU", "Использовать линейный рабочий процесс")
            });

            // Shadow Advanced Setting
            L.RegSTR("Video Memory / Shadow Size", new (string, string)[]
            {
                ("en-US", "Video Memory / Shadow Size"),
                ("ko-KR", "비디오 메모리 / 그림자 크기"),
                ("ja-JP", "ビデオメモリ / シャドウサイズ"),
                ("zh-CN", "显存 / 阴影大小"),
                ("zh-TW", "顯示記憶體 / 陰影大小"),
                ("fr-FR", "Mémoire vidéo / taille des ombres"),
                ("de-DE", "Videospeicher / Schattengröße"),
                ("it-IT", "Memoria video / dimensione ombre"),
                ("es-ES", "Memoria de vídeo / tamaño de sombra"),
                ("cs-CZ", "Video paměť / velikost stínů"),
                ("pl-PL", "Pamięć wideo / rozmiar cieni"),
                ("pt-PT", "Memória de vídeo / tamanho da sombra"),
                ("pt-BR", "Memória de vídeo / tamanho da sombra"),
                ("ru-RU", "Видеопамять / размер теней")
            });

            // A short label with several near-identical forms: es-ES, pt-PT and pt-BR add an
            // accent ("Mín"), and ru-RU uses Cyrillic. Culture-specific text is therefore needed
            // even where the English is an abbreviation.
            L.RegSTR("Min", new (string, string)[]
            {
                ("en-US", "Min"),
                ("ko-KR", "최소"),
                ("ja-JP", "最小"),
                ("zh-CN", "最小"),
                ("zh-TW", "最小"),
                ("fr-FR", "Min"),
                ("de-DE", "Min"),
                ("it-IT", "Min"),
                ("es-ES", "Mín"),
                ("cs-CZ", "Min"),
                ("pl-PL", "Min"),
                ("pt-PT", "Mín"),
                ("pt-BR", "Mín"),
                ("ru-RU", "Мин")
            });

            // Counterpart text to "Min" above, registered as an independent key. pl-PL uses "Maks"
            // and the Iberian cultures "Máx", so the label width differs per language.
            L.RegSTR("Max", new (string, string)[]
            {
                ("en-US", "Max"),
                ("ko-KR", "최대"),
                ("ja-JP", "最大"),
                ("zh-CN", "最大"),
                ("zh-TW", "最大"),
                ("fr-FR", "Max"),
                ("de-DE", "Max"),
                ("it-IT", "Max"),
                ("es-ES", "Máx"),
                ("cs-CZ", "Max"),
                ("pl-PL", "Maks"),
                ("pt-PT", "Máx"),
                ("pt-BR", "Máx"),
                ("ru-RU", "Макс")
            });

            // This key contains "Skylight" without a trailing space. The earlier "Skylight " key
            // ends with a space (as do its texts), so the two are distinct keys and one cannot be
            // looked up with the other's string.
            L.RegSTR("Skylight shadow quality", new (string, string)[]
            {
                ("en-US", "Skylight shadow quality"),
                ("ko-KR", "천공광 그림자 품질"),
                ("ja-JP", "天空光の影の品質"),
                ("zh-CN", "天光阴影质量"),
                ("zh-TW", "天光陰影品質"),
                ("fr-FR", "Qualité des ombres de la lumière du ciel"),
                ("de-DE", "Qualität der Himmelslicht-Schatten"),
                ("it-IT", "Qualità delle ombre della luce del cielo"),
                ("es-ES", "Calidad de sombra de la luz del cielo"),
                ("cs-CZ", "Kvalita stínů světla oblohy"),
                ("pl-PL", "Jakość cieni światła nieba"),
                ("pt-PT", "Qualidade das sombras da luz do céu"),
                ("pt-BR", "Qualidade das sombras da luz do céu"),
                ("ru-RU", "Качество теней от света неба")
            });

            // Skylight shadow quality direct labels
            L.RegSTR("Lowest", new (string, string)[]
            {
                ("en-US", "Lowest"),
                ("ko-KR", "낮음"),
                ("ja-JP", "最低"),
                ("zh-CN", "最低"),
                ("zh-TW", "最低"),
                ("fr-FR", "Minimale"),
                ("de-DE", "Niedrigste"),
                ("it-IT", "Minima"),
                ("es-ES", "Más baja"),
                ("cs-CZ", "Nejnižší"),
                ("pl-PL", "Najniższa"),
                ("pt-PT", "Mais baixa"),
                ("pt-BR", "Mais baixa"),
                ("ru-RU", "Низшее")
            });

            // Registered right after "Lowest" as a separate key. Changing the text of one does not
            // touch the other, so the pair has to be edited together to stay consistent.
            L.RegSTR("Highest", new (string, string)[]
            {
                ("en-US", "Highest"),
                ("ko-KR", "높음"),
                ("ja-JP", "最高"),
                ("zh-CN", "最高"),
                ("zh-TW", "最高"),
                ("fr-FR", "Maximale"),
                ("de-DE", "Höchste"),
                ("it-IT", "Massima"),
                ("es-ES", "Más alta"),
                ("cs-CZ", "Nejvyšší"),
                ("pl-PL", "Najwyższa"),
                ("pt-PT", "Mais alta"),
                ("pt-BR", "Mais alta"),
                ("ru-RU", "Высшее")
            });

            // The slash and the spaces around it are part of the key. A caller must pass "Soft
            // Edge Quality / Speed" exactly as written here.
            L.RegSTR("Soft Edge Quality / Speed", new (string, string)[]
            {
                ("en-US", "Soft Edge Quality / Speed"),
                ("ko-KR", "부드러운 가장자리 품질 / 속도"),
                ("ja-JP", "ソフトエッジの品質 / 速度"),
                ("zh-CN", "柔边质量 / 速度"),
                ("zh-TW", "柔邊品質 / 速度"),
                ("fr-FR", "Qualité / vitesse des bords doux"),
                ("de-DE", "Qualität / Geschwindigkeit weicher Kanten"),
                ("it-IT", "Qualità / velocità bordi morbidi"),
                ("es-ES", "Calidad / velocidad de bordes suaves"),
                ("cs-CZ", "Kvalita / rychlost měkkých hran"),
                ("pl-PL", "Jakość / szybkość miękkich krawędzi"),
                ("pt-PT", "Qualidade / velocidade das arestas suaves"),
                ("pt-BR", "Qualidade / velocidade das arestas suaves"),
                ("ru-RU", "Качество / скорость мягких краёв")
            });

            // The key "None" is registered a second time further down, with the same fourteen
            // texts. Whichever registration the Localizer keeps, a lookup of "None" returns
            // identical strings.
            L.RegSTR("None", new (string, string)[]
            {
                ("en-US", "None"),
                ("ko-KR", "없음"),
                ("ja-JP", "なし"),
                ("zh-CN", "无"),
                ("zh-TW", "無"),
                ("fr-FR", "Aucun"),
                ("de-DE", "Keine"),
                ("it-IT", "Nessuno"),
                ("es-ES", "Ninguno"),
                ("cs-CZ", "Žádný"),
                ("pl-PL", "Brak"),
                ("pt-PT", "Nenhum"),
                ("pt-BR", "Nenhum"),
                ("ru-RU", "Нет")
            });

            // Registered as a key of its own after "None". Each culture supplies its own word for
            // it rather than deriving it from another entry, so its text is edited only here.
            L.RegSTR("Softer", new (string, string)[]
            {
                ("en-US", "Softer"),
                ("ko-KR", "최대"),
                ("ja-JP", "より柔らかく"),
                ("zh-CN", "更柔和"),
                ("zh-TW", "更柔和"),
                ("fr-FR", "Plus doux"),
                ("de-DE", "Weicher"),
                ("it-IT", "Più morbido"),
                ("es-ES", "Más suave"),
                ("cs-CZ", "Měkčí"),
                ("pl-PL", "Bardziej miękko"),
                ("pt-PT", "Mais suave"),
                ("pt-BR", "Mais suave"),
                ("ru-RU", "Мягче")
            });

            // Shadow Advanced Setting - Edge Blurring
            L.RegSTR("Edge Blurring", new (string, string)[]
            {
                ("en-US", "Edge Blurring"),
                ("ko-KR", "가장자리 흐림"),
                ("ja-JP", "エッジのぼかし"),
                ("zh-CN", "边缘模糊"),
                ("zh-TW", "邊緣模糊"),
                ("fr-FR", "Flou des bords"),
                ("de-DE", "Kantenunschärfe"),
                ("it-IT", "Sfocatura bordi"),
                ("es-ES", "Desenfoque de bordes"),
                ("cs-CZ", "Rozostření hran"),
                ("pl-PL", "Rozmycie krawędzi"),
                ("pt-PT", "Desfocagem de arestas"),
                ("pt-BR", "Desfocagem de arestas"),
                ("ru-RU", "Размытие краёв")
            });

            // Shadow Advanced Setting - None
            L.RegSTR("None", new (string, string)[]
            {
                ("en-US", "None"),
                ("ko-KR", "없음"),
                ("ja-JP", "なし"),
                ("zh-CN", "无"),
                ("zh-TW", "無"),
                ("fr-FR", "Aucun"),
                ("de-DE", "Keine"),
                ("it-IT", "Nessuno"),
                ("es-ES", "Ninguno"),
                ("cs-CZ", "Žádný"),
                ("pl-PL", "Brak"),
                ("pt-PT", "Nenhum"),
                ("pt-BR", "Nenhum"),
                ("ru-RU", "Нет")
            });

            // Shadow Advanced Setting - Self Shadowing Artifacts
            L.RegSTR("Self Shadowing Artifacts", new (string, string)[]
            {
                ("en-US", "Self Shadowing Artifacts"),
                ("ko-KR", "자체 그림자 아티팩트"),
                ("ja-JP", "セルフシャドウのアーティファクト"),
                ("zh-CN", "自阴影伪影"),
                ("zh-TW", "自陰影偽影"),
                ("fr-FR", "Artefacts d'auto-ombrage"),
                ("de-DE", "Selbstschatten-Artefakte"),
                ("it-IT", "Artefatti di autoombreggiatura"),
                ("es-ES", "Artefactos de autosombreado"),
                ("cs-CZ", "Artefakty vlastního stínění"),
                ("pl-PL", "Artefakty samocieniowania"),
                ("pt-PT", "Artefactos de autossombreamento"),
                ("pt-BR", "Artefactos de autossombreamento"),
                ("ru-RU", "Артефакты самозатенения")
            });

            // Registered under the self-shadowing group commented above. Like every key here, it
            // is matched by its exact English word, so "Much" and "much" would be different
            // lookups.
            L.RegSTR("Much", new (string, string)[]
            {
                ("en-US", "Much"),
                ("ko-KR", "많음"),
                ("ja-JP", "多い"),
                ("zh-CN", "多"),
                ("zh-TW", "多"),
                ("fr-FR", "Beaucoup"),
                ("de-DE", "Viel"),
                ("it-IT", "Molto"),
                ("es-ES", "Mucho"),
                ("cs-CZ", "Mnoho"),
                ("pl-PL", "Dużo"),
                ("pt-PT", "Muito"),
                ("pt-BR", "Muito"),
                ("ru-RU", "Много")
            });

            // Counterpart to "Much", registered as its own key. Most cultures use a single word
            // here, and the Chinese cultures use one character (少).
            L.RegSTR("Little", new (string, string)[]
            {
                ("en-US", "Little"),
                ("ko-KR", "적음"),
                ("ja-JP", "少ない"),
                ("zh-CN", "少"),
                ("zh-TW", "少"),
                ("fr-FR", "Peu"),
                ("de-DE", "Wenig"),
                ("it-IT", "Poco"),
                ("es-ES", "Poco"),
                ("cs-CZ", "Málo"),
                ("pl-PL", "Mało"),
                ("pt-PT", "Pouco"),
                ("pt-BR", "Pouco"),
                ("ru-RU", "Мало")
            });

            // Shadow Advanced Setting - Transparent objects
            L.RegSTR("Transparent objects", new (string, string)[]
            {
                ("en-US", "Transparent objects"),
                ("ko-KR", "투명 개체"),
                ("ja-JP", "透明オブジェクト"),
                ("zh-CN", "透明物件"),
                ("zh-TW", "透明物件"),
                ("fr-FR", "Objets transparents"),
                ("de-DE", "Transparente Objekte"),
                ("it-IT", "Oggetti trasparenti"),
                ("es-ES", "Objetos transparentes"),
                ("cs-CZ", "Průhledné objekty"),
                ("pl-PL", "Obiekty przezroczyste"),
                ("pt-PT", "Objetos transparentes"),
                ("pt-BR", "Objetos transparentes"),
                ("ru-RU", "Прозрачные объекты")
            });

            // Registered under the transparent-objects group commented above. The key is the
            // single English word, shared with any other caller that asks for "Never".
            L.RegSTR("Never", new (string, string)[]
            {
                ("en-US", "Never"),
                ("ko-KR", "없음"),
                ("ja-JP", "しない"),
                ("zh-CN", "从不"),
                ("zh-TW", "從不"),
                ("fr-FR", "Jamais"),
                ("de-DE", "Nie"),
                ("it-IT", "Mai"),
                ("es-ES", "Nunca"),
                ("cs-CZ", "Nikdy"),
                ("pl-PL", "Nigdy"),
                ("pt-PT", "Nunca"),
                ("pt-BR", "Nunca"),
                ("ru-RU", "Никогда")
            });

            // Counterpart to "Never", registered as its own key in the same group. The key is the
            // plain English word, so any caller asking for "Always" gets these texts.
            L.RegSTR("Always", new (string, string)[]
            {
                ("en-US", "Always"),
                ("ko-KR", "표시"),
                ("ja-JP", "常に"),
                ("zh-CN", "始终"),
                ("zh-TW", "始終"),
                ("fr-FR", "Toujours"),
                ("de-DE", "Immer"),
                ("it-IT", "Sempre"),
                ("es-ES", "Siempre"),
                ("cs-CZ", "Vždy"),
                ("pl-PL", "Zawsze"),
                ("pt-PT", "Sempre"),
                ("pt-BR", "Sempre"),
                ("ru-RU", "Всегда")
            });

            // Shadow Advanced Setting - Shadow Color and Intensity
            L.RegSTR("Shadow Color", new (string, string)[]
            {
                ("en-US", "Shadow Color"),
                ("ko-KR", "그림자 색상"),
                ("ja-JP", "影の色"),
                ("zh-CN", "阴影颜色"),
                ("zh-TW", "陰影顏色"),
                ("fr-FR", "Couleur des ombres"),
                ("de-DE", "Schattenfarbe"),
                ("it-IT", "Colore ombra"),
                ("es-ES", "Color de sombra"),
                ("cs-CZ", "Barva stínu"),
                ("pl-PL", "Kolor cienia"),
                ("pt-PT", "Cor da sombra"),
                ("pt-BR", "Cor da sombra"),
                ("ru-RU", "Цвет тени")
            });

            // Registered next to "Shadow Color" under the shadow color and intensity group. Most
            // translations reuse the word that the general "Intensity" key uses, combined with the
            // word for shadow.
            L.RegSTR("Shadow Intensity", new (string, string)[]
            {
                ("en-US", "Shadow Intensity"),
                ("ko-KR", "그림자 농도"),
                ("ja-JP", "影の強度"),
                ("zh-CN", "阴影强度"),
                ("zh-TW", "陰影強度"),
                ("fr-FR", "Intensité des ombres"),
                ("de-DE", "Schattenintensität"),
                ("it-IT", "Intensità ombra"),
                ("es-ES", "Intensidad de sombra"),
                ("cs-CZ", "Intenzita stínu"),
                ("pl-PL", "Intensywność cienia"),
                ("pt-PT", "Intensidade da sombra"),
                ("pt-BR", "Intensidade da sombra"),
                ("ru-RU", "Интенсивность тени")
            });

            // Shadow Advanced Setting - Render Quality
            L.RegSTR("Samples", new (string, string)[]
            {
                ("en-US", "Samples"),
                ("ko-KR", "샘플"),
                ("ja-JP", "サンプル"),
                ("zh-CN", "采样"),
                ("zh-TW", "取樣"),
                ("fr-FR", "Échantillons"),
                ("de-DE", "Samples"),
                ("it-IT", "Campioni"),
                ("es-ES", "Muestras"),
                ("cs-CZ", "Vzorky"),
                ("pl-PL", "Próbki"),
                ("pt-PT", "Amostras"),
                ("pt-BR", "Amostras"),
                ("ru-RU", "Сэмплы")
            });

            // A generic label key distinct from the sample-count presets below. Only the exact
            // string "Quality" maps here; none of the longer preset labels resolve to it.
            L.RegSTR("Quality", new (string, string)[]
            {
                ("en-US", "Quality"),
                ("ko-KR", "품질"),
                ("ja-JP", "品質"),
                ("zh-CN", "质量"),
                ("zh-TW", "品質"),
                ("fr-FR", "Qualité"),
                ("de-DE", "Qualität"),
                ("it-IT", "Qualità"),
                ("es-ES", "Calidad"),
                ("cs-CZ", "Kvalita"),
                ("pl-PL", "Jakość"),
                ("pt-PT", "Qualidade"),
                ("pt-BR", "Qualidade"),
                ("ru-RU", "Качество")
            });

            // The sample count 15 is part of the key itself. A caller that builds this label from
            // a number must produce exactly "Low quality (15 samples)". Changing the count means
            // changing the key and all fourteen texts together.
            L.RegSTR("Low quality (15 samples)", new (string, string)[]
            {
                ("en-US", "Low quality (15 samples)"),
                ("ko-KR", "낮은 품질 (15 샘플)"),
                ("ja-JP", "低品質 (15 サンプル)"),
                ("zh-CN", "低质量 (15 个采样)"),
                ("zh-TW", "低品質 (15 個取樣)"),
                ("fr-FR", "Qualité basse (15 échantillons)"),
                ("de-DE", "Niedrige Qualität (15 Samples)"),
                ("it-IT", "Qualità bassa (15 campioni)"),
                ("es-ES", "Calidad baja (15 muestras)"),
                ("cs-CZ", "Nízká kvalita (15 vzorků)"),
                ("pl-PL", "Niska jakość (15 próbek)"),
                ("pt-PT", "Qualidade baixa (15 amostras)"),
                ("pt-BR", "Qualidade baixa (15 amostras)"),
                ("ru-RU", "Низкое качество (15 сэмплов)")
            });

            // The same rule as the preset above, with 50 samples. The parentheses, the space
            // before them and the plural "samples" are all part of the key.
            L.RegSTR("Draft quality (50 samples)", new (string, string)[]
            {
                ("en-US", "Draft quality (50 samples)"),
                ("ko-KR", "초안 품질 (50 샘플)"),
                ("ja-JP", "ドラフト品質 (50 サンプル)"),
                ("zh-CN", "草稿质量 (50 个采样)"),
                ("zh-TW", "草稿品質 (50 個取樣)"),
                ("fr-FR", "Qualité brouillon (50 échantillons)"),
                ("de-DE", "Entwurfsqualität (50 Samples)"),
                ("it-IT", "Qualità bozza (50 campioni)"),
                ("es-ES", "Calidad borrador (50 muestras)"),
                ("cs-CZ", "Kvalita náčrtu (50 vzorků)"),
                ("pl-PL", "Jakość robocza (50 próbek)"),
                ("pt-PT", "Qualidade rascunho (50 amostras)"),
                ("pt-BR", "Qualidade rascunho (50 amostras)"),
                ("ru-RU", "Черновое качество (50 сэмплов)")
            });

            // Third preset, 500 samples. Each translation repeats the number in its own text, so a
            // new count has to be written into every culture's string as well as into the key.
            L.RegSTR("Good quality (500 samples)", new (string, string)[]
            {
                ("en-US", "Good quality (500 samples)"),
                ("ko-KR", "좋은 품질 (500 샘플)"),
                ("ja-JP", "良好な品質 (500 サンプル)"),
                ("zh-CN", "良好质量 (500 个采样)"),
                ("zh-TW", "良好品質 (500 個取樣)"),
                ("fr-FR", "Bonne qualité (500 échantillons)"),
                ("de-DE", "Gute Qualität (500 Samples)"),
                ("it-IT", "Buona qualità (500 campioni)"),
                ("es-ES", "Buena calidad (500 muestras)"),
                ("cs-CZ", "Dobrá kvalita (500 vzorků)"),
                ("pl-PL", "Dobra jakość (500 próbek)"),
                ("pt-PT", "Boa qualidade (500 amostras)"),
                ("pt-BR", "Boa qualidade (500 amostras)"),
                ("ru-RU", "Хорошее качество (500 сэмплов)")
            });

            // Highest preset, 1500 samples. The number appears without a thousands separator in
            // every culture's text, so each language shows the same digits.
            L.RegSTR("Final quality (1500 samples)", new (string, string)[]
            {
                ("en-US", "Final quality (1500 samples)"),
                ("ko-KR", "최종 품질 (1500 샘플)"),
                ("ja-JP", "最終品質 (1500 サンプル)"),
                ("zh-CN", "最终质量 (1500 个采样)"),
                ("zh-TW", "最終品質 (1500 個取樣)"),
                ("fr-FR", "Qualité finale (1500 échantillons)"),
                ("de-DE", "Endqualität (1500 Samples)"),
                ("it-IT", "Qualità finale (1500 campioni)"),
                ("es-ES", "Calidad final (1500 muestras)"),
                ("cs-CZ", "Finální kvalita (1500 vzorků)"),
                ("pl-PL", "Jakość końcowa (1500 próbek)"),
                ("pt-PT", "Qualidade final (1500 amostras)"),
                ("pt-BR", "Qualidade final (1500 amostras)"),
                ("ru-RU", "Финальное качество (1500 сэмплов)")
            });

            // Follows the four fixed presets. Unlike them, its key carries no sample count, so it
            // stays valid whatever value is chosen.
            L.RegSTR("Custom", new (string, string)[]
            {
                ("en-US", "Custom"),
                ("ko-KR", "사용자 지정"),
                ("ja-JP", "カスタム"),
                ("zh-CN", "自定义"),
                ("zh-TW", "自訂"),
                ("fr-FR", "Personnalisé"),
                ("de-DE", "Benutzerdefiniert"),
                ("it-IT", "Personalizzato"),
                ("es-ES", "Personalizado"),
                ("cs-CZ", "Vlastní"),
                ("pl-PL", "Niestandardowy"),
                ("pt-PT", "Personalizado"),
                ("pt-BR", "Personalizado"),
                ("ru-RU", "Другое")
            });


            // Output destination
            L.RegSTR("Clipboard", new (string, string)[]
            {
                ("en-US", "Clipboard"),
                ("ko-KR", "클립보드"),
                ("ja-JP", "クリップボード"),
                ("zh-CN", "剪贴板"),
                ("zh-TW", "剪貼簿"),
                ("fr-FR", "Presse-papiers"),
                ("de-DE", "Zwischenablage"),
                ("it-IT", "Appunti"),
                ("es-ES", "Portapapeles"),
                ("cs-CZ", "Schránka"),
                ("pl-PL", "Schowek"),
                ("pt-PT", "Área de transferência"),
                ("pt-BR", "Área de transferência"),
                ("ru-RU", "Буфер обмена")
            });

            // Capture mode
            L.RegSTR("File", new (string, string)[]
            {
                ("en-US", "File"),
                ("ko-KR", "파일"),
                ("ja-JP", "ファイル"),
                ("zh-CN", "文件"),
                ("zh-TW", "檔案"),
                ("fr-FR", "Fichier"),
                ("de-DE", "Datei"),
                ("it-IT", "File"),
                ("es-ES", "Archivo"),
                ("cs-CZ", "Soubor"),
                ("pl-PL", "Plik"),
                ("pt-PT", "Arquivo"),
                ("pt-BR", "Arquivo"),
                ("ru-RU", "Файл")
            });

            // Display modes
            L.RegSTR("Rendered", new (string, string)[]
            {
                ("en-US", "Rendered"),
                ("ko-KR", "랜더드"),
                ("ja-JP", "レンダリング"),
                ("zh-CN", "渲染"),
                ("zh-TW", "彩現"),
                ("fr-FR", "Rendu"),
                ("de-DE", "Gerendert"),
                ("it-IT", "Render"),
                ("es-ES", "Renderizado"),
                ("cs-CZ", "Renderovaný"),
                ("pl-PL", "Renderowany"),
                ("pt-PT", "Renderizado"),
                ("pt-BR", "Renderizado"),
                ("ru-RU", "Рендер")
            });

            // Several cultures (de-DE, it-IT, cs-CZ, pl-PL) keep the English word "Raytraced" as
            // their text. They still need their own pair in the array to be registered for that
            // culture.
            L.RegSTR("Raytraced", new (string, string)[]
            {
                ("en-US", "Raytraced"),
                ("ko-KR", "레이트레이스드"),
                ("ja-JP", "レイトレース"),
                ("zh-CN", "光线跟踪"),
                ("zh-TW", "光線追蹤"),
                ("fr-FR", "Raytracé"),
                ("de-DE", "Raytraced"),
                ("it-IT", "Raytraced"),
                ("es-ES", "Trazado de rayos"),
                ("cs-CZ", "Raytraced"),
                ("pl-PL", "Raytraced"),
                ("pt-PT", "Traçado de raios"),
                ("pt-BR", "Traçado de raios"),
                ("ru-RU", "Трассировка лучей")
            });

            // Registered alongside the other display-mode keys that follow "Rendered". The key is
            // the English display-mode word, so the caller must pass it with the same spelling and
            // capital letter.
            L.RegSTR("Shaded", new (string, string)[]
            {
                ("en-US", "Shaded"),
                ("ko-KR", "쉐이디드"),
                ("ja-JP", "シェーディング"),
                ("zh-CN", "着色"),
                ("zh-TW", "著色"),
                ("fr-FR", "Ombré"),
                ("de-DE", "Schattiert"),
                ("it-IT", "Ombreggiato"),
                ("es-ES", "Sombreado"),
                ("cs-CZ", "Stínovaný"),
                ("pl-PL", "Cieniowany"),
                ("pt-PT", "Sombreado"),
                ("pt-BR", "Sombreado"),
                ("ru-RU", "Тонированный")
            });

            // A display-mode label. it-IT keeps the English "Wireframe", while the other cultures
            // translate it.
            L.RegSTR("Wireframe", new (string, string)[]
            {
                ("en-US", "Wireframe"),
                ("ko-KR", "와이어프레임"),
                ("ja-JP", "ワイヤーフレーム"),
                ("zh-CN", "线框"),
                ("zh-TW", "線框"),
                ("fr-FR", "Filaire"),
                ("de-DE", "Drahtmodell"),
                ("it-IT", "Wireframe"),
                ("es-ES", "Estructura alámbrica"),
                ("cs-CZ", "Drátový model"),
                ("pl-PL", "Szkielet"),
                ("pt-PT", "Estrutura de arame"),
                ("pt-BR", "Estrutura de arame"),
                ("ru-RU", "Каркас")
            });

            // A display-mode label. The Chinese texts (半透明) describe translucency rather than
            // repeating a borrowed word, so they differ in form from the Korean and Japanese
            // loanwords.
            L.RegSTR("Ghosted", new (string, string)[]
            {
                ("en-US", "Ghosted"),
                ("ko-KR", "고스트"),
                ("ja-JP", "ゴースト"),
                ("zh-CN", "半透明"),
                ("zh-TW", "半透明"),
                ("fr-FR", "Fantôme"),
                ("de-DE", "Geisterhaft"),
                ("it-IT", "Fantasma"),
                ("es-ES", "Fantasma"),
                ("cs-CZ", "Průsvitný"),
                ("pl-PL", "Półprzezroczysty"),
                ("pt-PT", "Fantasma"),
                ("pt-BR", "Fantasma"),
                ("ru-RU", "Призрачный")
            });

            // A display-mode label with a one-word key. The ko-KR and ja-JP texts are
            // transliterations, matching the style of the neighboring display-mode entries.
            L.RegSTR("Pen", new (string, string)[]
            {
                ("en-US", "Pen"),
                ("ko-KR", "펜"),
                ("ja-JP", "ペン"),
                ("zh-CN", "笔"),
                ("zh-TW", "筆"),
                ("fr-FR", "Stylo"),
                ("de-DE", "Stift"),
                ("it-IT", "Penna"),
                ("es-ES", "Lápiz"),
                ("cs-CZ", "Pero"),
                ("pl-PL", "Pióro"),
                ("pt-PT", "Caneta"),
                ("pt-BR", "Caneta"),
                ("ru-RU", "Перо")
            });

            // A display-mode label. Adjective agreement differs per language (Technique,
            // Technisch, Técnico), so each culture carries its own form rather than one shared
            // spelling.
            L.RegSTR("Technical", new (string, string)[]
            {
                ("en-US", "Technical"),
                ("ko-KR", "테크니컬"),
                ("ja-JP", "テクニカル"),
                ("zh-CN", "技术"),
                ("zh-TW", "技術"),
                ("fr-FR", "Technique"),
                ("de-DE", "Technisch"),
                ("it-IT", "Tecnico"),
                ("es-ES", "Técnico"),
                ("cs-CZ", "Technický"),
                ("pl-PL", "Techniczny"),
                ("pt-PT", "Técnico"),
                ("pt-BR", "Técnico"),
                ("ru-RU", "Технический")
            });

            // A display-mode label. fr-FR uses the same spelling as the English key, but it is
            // still listed so that culture has an explicit entry.
            L.RegSTR("Monochrome", new (string, string)[]
            {
                ("en-US", "Monochrome"),
                ("ko-KR", "모노크롬"),
                ("ja-JP", "モノクロ"),
                ("zh-CN", "单色"),
                ("zh-TW", "單色"),
                ("fr-FR", "Monochrome"),
                ("de-DE", "Monochrom"),
                ("it-IT", "Monocromatico"),
                ("es-ES", "Monocromo"),
                ("cs-CZ", "Monochromatický"),
                ("pl-PL", "Monochromatyczny"),
                ("pt-PT", "Monocromático"),
                ("pt-BR", "Monocromático"),
                ("ru-RU", "Монохромный")
            });

            // Last registration in this method; the display-mode labels end here. Any new string
            // added to the Localizer at startup belongs above this closing point so the static
            // constructor registers it.
            L.RegSTR("Arctic", new (string, string)[]
            {
                ("en-US", "Arctic"),
                ("ko-KR", "아틱"),
                ("ja-JP", "アークティック"),
                ("zh-CN", "北极"),
                ("zh-TW", "北極"),
                ("fr-FR", "Arctique"),
                ("de-DE", "Arktis"),
                ("it-IT", "Artico"),
                ("es-ES", "Ártico"),
                ("cs-CZ", "Arktický"),
                ("pl-PL", "Arktyczny"),
                ("pt-PT", "Ártico"),
                ("pt-BR", "Ártico"),
                ("ru-RU", "Арктика")
            });
        }

        /// <summary>
        /// Read SVG from embedded resource with flexible path resolution
        /// </summary>
        public static string ReadSvgResource(string name)
        {
            // 1. Check multiple possible assemblies
            var assemblies = new[] {
                typeof(GL).Assembly,
                System.Reflection.Assembly.GetEntryAssembly(),
                System.Reflection.Assembly.GetExecutingAssembly()
            }.Where(a => a != null).Distinct();

            // GL's own assembly is searched first, then the entry assembly. In this method
            // GetExecutingAssembly returns GL's assembly too, so Distinct leaves at most two to
            // search. GetEntryAssembly can return null when the process was not started by a
            // managed entry point; the Where filter drops that case.
            foreach (var asm in assemblies)
            {
                // 2. Flexible match against manifest resource names
                var resourceName = System.Array.Find(asm.GetManifestResourceNames(), 
                    r => r.EndsWith(name, StringComparison.OrdinalIgnoreCase) || 
                         r.Contains(".EmbeddedResources." + name) ||
                         r.Contains(name)
                );

                // Array.Find returns the first resource name, in the order
                // GetManifestResourceNames lists them, for which the lambda is true. That is
                // either a case-insensitive suffix match or a case-sensitive substring match
                // anywhere in the name. For "sun.svg", "X.EmbeddedResources.sun.svg" matches, and
                // so would "X.EmbeddedResources.sun.svg.old" through the substring test. An empty
                // name matches every resource through EndsWith, and a null name makes EndsWith
                // throw. With no match, the loop moves on to the next assembly.
                if (resourceName != null)
                {
                    // Both the stream and the reader are owned by this method, and the using
                    // blocks dispose them when it returns. The StreamReader decodes as UTF-8
                    // unless the resource starts with a byte-order mark for another encoding.
                    using (var stream = asm.GetManifestResourceStream(resourceName))
                    using (var reader = new StreamReader(stream))
                    {
                        // Returns on the first assembly with a match. If GL's own assembly has a
                        // matching resource, a same-named one in the entry assembly is never read.
                        return reader.ReadToEnd();
                    }
                }
            }
            
            // An empty string, not null, signals that no searched assembly matched. LoadIcon tests
            // with IsNullOrEmpty, so a missing resource and an empty resource file are treated
            // alike.
            return "";
        }

        /// <summary>
        /// Load icon from SVG with automatic theme-based stroke coloring and caching
        /// </summary>
        public static Icon? LoadIcon(string name, Size size)
        {
            // The key combines name, size and theme. For example, "sun.svg" at 24 by 24 in dark
            // mode gives "sun.svg_24x24_True", and the light theme gives "sun.svg_24x24_False". A
            // theme switch therefore misses the cache and builds a recolored icon, while the other
            // theme's entry stays stored.
            string key = $"{name}_{size.Width}x{size.Height}_{Rhino.Runtime.HostUtils.RunningInDarkMode}";
            // The lookup runs before the try block. A cache hit does no resource reading or
            // parsing at all.
            if (_iconCache.TryGetValue(key, out var cachedIcon))
            {
                // Every caller asking for the same name, size and theme receives this same Icon
                // instance, so callers share it rather than owning a private copy.
                return cachedIcon;
            }

            // Everything after the cache check runs inside this try: resource reading, placeholder
            // formatting and icon creation. Any exception they raise ends in a null result instead
            // of propagating. A null name, for instance, throws inside ReadSvgResource and arrives
            // here.
            try
            {
                // 1. Read SVG from embedded resource
                string svgContent = ReadSvgResource(name);
                // No icon is created and nothing is cached for a missing resource. Every later
                // call with this name repeats the resource search.
                if (string.IsNullOrEmpty(svgContent))
                {
                    // Callers must handle a null icon, both here and from the catch below.
                    return null;
                }
                
                // 2. Determine theme-based stroke color
                var strokeColor = Rhino.Runtime.HostUtils.RunningInDarkMode ? Colors.White : Colors.Black;
                // Formats each 8-bit channel as two uppercase hex digits. White gives "#FFFFFF"
                // and black gives "#000000", so dark mode gets light strokes and light mode gets
                // dark ones.
                string colorHex = $"#{strokeColor.Rb:X2}{strokeColor.Gb:X2}{strokeColor.Bb:X2}";
                
                // 3. Prepare final SVG content
                string finalSvgContent = svgContent;
                
                // Apply color substitution if the SVG has a placeholder
                if (svgContent.Contains("{0}"))
                {
                    // The SVG text itself is the format string, so every "{0}" becomes the color.
                    // Any other brace in the text is read as format syntax too: "{{" turns into
                    // "{", and an unmatched brace throws FormatException, which the catch turns
                    // into null. SVGs without the placeholder skip this step and keep their own
                    // colors.
                    finalSvgContent = string.Format(svgContent, colorHex);
                }
                
                // 4. Create Eto Icon using Rhino's SVG parser
                var icon = Rhino.UI.ImageResources.CreateEtoIcon(finalSvgContent, size.Width, size.Height, false);
                
                // Only a non-null icon is cached. A null result from CreateEtoIcon is retried on
                // the next call with the same key.
                if (icon != null)
                {
                    // The indexer overwrites any existing entry. If two threads miss the cache at
                    // once, each builds an icon, and the later store replaces the earlier one
                    // under the same key.
                    _iconCache[key] = icon;
                }

                // Returned whether or not it was cached. It is null when Rhino could not build an
                // icon from the SVG text.
                return icon;
            }
            catch
            {
                // Return null on any error
                return null;
            }
        }
    }
}
