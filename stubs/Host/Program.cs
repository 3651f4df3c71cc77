// Stand-in for the phone app's start (the platform project): runs Expand.App on the host and lets a person drive it from stdin.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Host
{
    public static class Program
    {
        const string Help = "commands: show | type <placeholder> <text> | tap <text> | back | pull | resume | open [sample] | quit";

        public static async Task Main(string[] args)
        {
            var server = "http://127.0.0.1:5080";
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--server")
                    server = args[i + 1].TrimEnd('/');
            Environment.SetEnvironmentVariable("PUBNUB_ORIGIN", server);
            Environment.SetEnvironmentVariable("ESSENTIALS_APPDATA_DIR", AppHost.DataDir);
            Xamarin.Essentials.Preferences.Set("ConfigUrl", server + "/api/config.json");
            await AppHost.Start(() => new Expand.App());
            Console.WriteLine(Help);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        case "show":
                            Console.Write(await AppHost.Run(Show));
                            break;
                        case "type" when words.Count > 2:
                            await AppHost.Type(words[1], string.Join(" ", words.Skip(2)));
                            break;
                        case "tap" when words.Count > 1:
                            await AppHost.Tap(string.Join(" ", words.Skip(1)));
                            break;
                        case "back":
                            if (!await AppHost.Back())
                                Console.WriteLine("[back] nothing to go back to");
                            break;
                        case "pull":
                            await AppHost.Pull();
                            break;
                        case "resume":
                            await AppHost.Resume();
                            break;
                        case "open" when words.Count > 1:
                            await AppHost.Run(() => Expand.SamplesCatalog.Open(words[1]));
                            break;
                        case "open":
                            Console.WriteLine("samples: " + string.Join(" | ", Expand.SamplesCatalog.Samples.Select(s => s.Name)));
                            break;
                        case null:
                            break;
                        default:
                            Console.WriteLine(Help);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] " + e.Message);
                }
            }
        }

        static string Show()
        {
            var page = AppHost.CurrentPage;
            var text = $"page {page?.GetType().Name} \"{page?.Title}\"\n";
            foreach (var e in AppHost.Elements())
            {
                if (e is InputView input)
                    text += $"  entry  {AppHost.PlaceholderOf(e) ?? e.StyleId}={input.Text}\n";
                else if (e is Button button)
                    text += $"  button {button.Text}{(button.IsEnabled ? "" : " (disabled)")}\n";
                else if (e is Label label && AppHost.Tappable(e) != null)
                    text += $"  tap    {AppHost.TextOf(label)}\n";
                else if (e is Label shown && !string.IsNullOrWhiteSpace(shown.Text))
                    text += $"  text   {shown.Text}\n";
                else if (e is ListView || e is ItemsView)
                    text += string.Concat(AppHost.Items(e).Select(i => $"  item   {string.Join(" | ", i.Texts)}\n"));
                else if (e is ProgressBar bar)
                    text += $"  progress {bar.Progress:P0}\n";
                else if (e is Picker picker)
                    text += string.Concat(picker.Items.Select((c, i) => $"  choice {c}{(picker.SelectedIndex == i ? " (selected)" : "")}\n"));
            }
            return text;
        }
    }
}
