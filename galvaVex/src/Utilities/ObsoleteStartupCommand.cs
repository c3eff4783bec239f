/*
 * Edits Rhino's startup command list to take out galvaVexHello and prints the outcome in the
 * current language. TryRemove refuses to work during a running command and reports exceptions;
 * Remove reads Options > General > StartupCommands and drops the lines naming that command. When
 * one plain command or nothing remains, it writes that, through the scripted _-Options command on
 * Windows and directly elsewhere, then re-reads the setting to check; otherwise it asks the user
 * to edit the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Runtime;
using ZensaVan.Localization;

namespace galvaVex.Utilities
{
    /// <summary>
    /// Removes the obsolete 'galvaVexHello' entry from Rhino's startup commands.
    /// </summary>
    internal static class ObsoleteStartupCommand
    {
        private const string OBSOLETE = "galvaVexHello";

        /// <summary>
        /// Removes the command and says so. Returns false while a command is running.
        /// </summary>
        public static bool TryRemove()
        {
            if (Rhino.Commands.Command.InCommand())
                return false;

            try
            {
                Remove();
            }
            catch (Exception v_ex)
            {
                // Exceptions from Remove are reported and still yield true, so true means an
                // attempt ran, not that the entry is gone.
                HostUtils.ExceptionReport(v_ex);
            }

            return true;
        }

        private static void Remove()
        {
            PersistentSettings v_options = GetGeneralSettings();
            if (v_options == null)
                return;

            string s_value = v_options.GetString("StartupCommands", string.Empty);
            if (string.IsNullOrEmpty(s_value))
                return;

            List<string> v_lines = SplitLines(s_value);
            List<string> v_kept = v_lines.Where(line => !IsObsolete(line)).ToList();
            // No line matched, so the setting is left as is and nothing is printed.
            if (v_kept.Count == v_lines.Count)
                return;

            // Messages are registered only once a matching line was found, so runs with nothing to
            // remove skip this setup.
            RegisterLocalization();

            List<string> v_commands = v_kept.Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
            // The replacement is passed as one quoted argument, so only a single remaining command
            // without '"' is written; several commands or any quote only print the manual-removal
            // message.
            bool b_complexSyntax = v_commands.Count > 1 || v_commands.Any(line => line.Contains('"'));

            if (b_complexSyntax)
            {
                RhinoApp.WriteLine(L.STR("Remove manually"));
                return;
            }

            // With only blank lines left, the replacement is empty and the macro passes "" as the
            // new list.
            string s_replacement = v_commands.Count == 1 ? v_commands[0] : string.Empty;

            // Off Windows the setting is written directly, and the manual-removal message is still
            // printed.
            if (!HostUtils.RunningOnWindows)
            {
                v_options.SetString("StartupCommands", s_replacement);
                RhinoApp.WriteLine(L.STR("Remove manually"));
                return;
            }

            // For the kept line "_Grid" the macro becomes: _-Options _General _Commands _Startup
            // "_Grid" _Enter _Enter _Enter.
            RhinoApp.RunScript(
                "_-Options _General _Commands _Startup \"" + s_replacement
                    + "\" _Enter _Enter _Enter",
                false);

            string s_after = v_options.GetString("StartupCommands", string.Empty);
            // Success needs no matching line in the re-read value and a value other than the bare
            // two-quote text "", which would mean the empty argument was stored literally.
            bool b_given = !SplitLines(s_after).Any(IsObsolete) && s_after.Trim() != "\"\"";
            RhinoApp.WriteLine(b_given ? L.STR("Removed") : L.STR("Remove manually"));
        }

        private static PersistentSettings GetGeneralSettings()
        {
            PersistentSettings v_root = PersistentSettings.RhinoAppSettings;
            if (v_root == null)
                return null;

            // A missing level of RhinoAppSettings > Options > General gives null, and Remove then
            // does nothing.
            if (!v_root.TryGetChild("Options", out PersistentSettings v_options))
                return null;

            if (!v_options.TryGetChild("General", out PersistentSettings v_general))
                return null;

            return v_general;
        }

        private static List<string> SplitLines(string s_value)
        {
            // CRLF is normalised to LF before splitting; empty lines stay in the list and never
            // match IsObsolete.
            return s_value.Replace("\r\n", "\n").Split('\n').ToList();
        }

        private static bool IsObsolete(string s_line)
        {
            // Compares only the command name, ignoring prefixes and arguments.
            string s_command = s_line.Trim().TrimStart('!', '_', '-', ' ', '\t');
            // For "!_-galvaVexHello 5", trimming the prefixes gives "galvaVexHello 5" and cutting
            // at the first space leaves "galvaVexHello", which matches in any letter case.
            int n_space = s_command.IndexOfAny(new[] { ' ', '\t' });
            if (n_space >= 0)
                s_command = s_command.Substring(0, n_space);
            return string.Equals(s_command, OBSOLETE, StringComparison.OrdinalIgnoreCase);
        }

        private static void RegisterLocalization()
        {
            // The static flag limits registration to one time for the class's lifetime, even if
            // Remove runs again.
            if (s_registered)
                return;
            s_registered = true;

            L.RegSTR("Removed", new[]
            {
                ("en-US", "galvaVex: removed 'galvaVexHello' from the startup commands (Options > General > Command Lists). It is no longer needed."),
                ("ko-KR", "galvaVex: 시작 명령(Options > General > Command Lists)에서 'galvaVexHello' 를 지웠습니다. 이제 필요 없습니다."),
                ("ja-JP", "galvaVex: 起動時コマンド (Options > General > Command Lists) から 'galvaVexHello' を削除しました。今後は不要です。"),
                ("zh-CN", "galvaVex: 已从启动命令 (Options > General > Command Lists) 中删除 'galvaVexHello'。它已不再需要。"),
                ("zh-TW", "galvaVex: 已從啟動指令 (Options > General > Command Lists) 中刪除 'galvaVexHello'。它已不再需要。"),
                ("fr-FR", "galvaVex : 'galvaVexHello' a été retiré des commandes de démarrage (Options > General > Command Lists). Il n'est plus nécessaire."),
                ("de-DE", "galvaVex: 'galvaVexHello' wurde aus den Startbefehlen entfernt (Options > General > Command Lists). Er wird nicht mehr benötigt."),
                ("it-IT", "galvaVex: 'galvaVexHello' è stato rimosso dai comandi di avvio (Options > General > Command Lists). Non è più necessario."),
                ("es-ES", "galvaVex: se ha quitado 'galvaVexHello' de los comandos de inicio (Options > General > Command Lists). Ya no es necesario."),
                ("cs-CZ", "galvaVex: 'galvaVexHello' byl odebrán ze spouštěcích příkazů (Options > General > Command Lists). Již není potřeba."),
                ("pl-PL", "galvaVex: usunięto 'galvaVexHello' z poleceń startowych (Options > General > Command Lists). Nie jest już potrzebne."),
                ("pt-PT", "galvaVex: 'galvaVexHello' foi removido dos comandos de arranque (Options > General > Command Lists). Já não é necessário."),
                ("pt-BR", "galvaVex: 'galvaVexHello' foi removido dos comandos de arranque (Options > General > Command Lists). Já não é necessário."),
                ("ru-RU", "galvaVex: 'galvaVexHello' удалена из команд запуска (Options > General > Command Lists). Она больше не нужна."),
            });

            L.RegSTR("Remove manually", new[]
            {
                ("en-US", "galvaVex: 'galvaVexHello' is no longer needed. Please delete that line from Options > General > Command Lists."),
                ("ko-KR", "galvaVex: 'galvaVexHello' 는 이제 필요 없습니다. Options > General > Command Lists 에서 그 줄을 지워 주세요."),
                ("ja-JP", "galvaVex: 'galvaVexHello' は不要になりました。Options > General > Command Lists からその行を削除してください。"),
                ("zh-CN", "galvaVex: 'galvaVexHello' 已不再需要。请从 Options > General > Command Lists 中删除该行。"),
                ("zh-TW", "galvaVex: 'galvaVexHello' 已不再需要。請從 Options > General > Command Lists 中刪除該行。"),
                ("fr-FR", "galvaVex : 'galvaVexHello' n'est plus nécessaire. Supprimez cette ligne dans Options > General > Command Lists."),
                ("de-DE", "galvaVex: 'galvaVexHello' wird nicht mehr benötigt. Bitte löschen Sie diese Zeile unter Options > General > Command Lists."),
                ("it-IT", "galvaVex: 'galvaVexHello' non è più necessario. Elimina quella riga da Options > General > Command Lists."),
                ("es-ES", "galvaVex: 'galvaVexHello' ya no es necesario. Elimine esa línea de Options > General > Command Lists."),
                ("cs-CZ", "galvaVex: 'galvaVexHello' již není potřeba. Smažte prosím tento řádek v Options > General > Command Lists."),
                ("pl-PL", "galvaVex: 'galvaVexHello' nie jest już potrzebne. Usuń ten wiersz w Options > General > Command Lists."),
                ("pt-PT", "galvaVex: 'galvaVexHello' já não é necessário. Elimine essa linha em Options > General > Command Lists."),
                ("pt-BR", "galvaVex: 'galvaVexHello' já não é necessário. Elimine essa linha em Options > General > Command Lists."),
                ("ru-RU", "galvaVex: 'galvaVexHello' больше не нужна. Удалите эту строку в Options > General > Command Lists."),
            });
        }

        private static bool s_registered;

        private static readonly Localizer L = Localizer.Create();
    }
}
