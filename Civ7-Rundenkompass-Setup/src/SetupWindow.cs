/*
 * Builds the install or uninstall window entirely in code, and the uninstall flag passed in
 * decides the mode and the wording. The action button runs Program.Install or Program.Uninstall on
 * a worker thread, and a Progress<string> carries each status message back to the status text. The
 * shared flags _working and _complete control the flow. While _working is set, language switching
 * and closing are blocked. Once _complete is set, the same button finishes instead: it launches
 * Civ7Trainer.exe after an install, and it closes the window in both modes.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows; using System.Windows.Controls; using System.Windows.Media; using System.Xml.Linq;
/// <summary>
/// _working is true only while the background operation runs. _complete stays false after a
/// failure, so the next click retries instead of finishing.
/// </summary>
internal sealed class SetupWindow:Window{readonly string _target; readonly bool _uninstall; bool _working,_complete; readonly Button _action; readonly TextBlock _status; readonly CheckBox _desktop; readonly ProgressBar _progress; internal SetupWindow(string target,bool uninstall){
 _target=target;_uninstall=uninstall;Title="Civ VII Rundenkompass"+(uninstall?Program.T(" deinstallieren"," uninstall"):Program.T(" installieren"," install"));Width=600;Height=630;ResizeMode=ResizeMode.NoResize;WindowStartupLocation=WindowStartupLocation.CenterScreen;Background=Brush("#132D27");Foreground=Brush("#E9EEF5");FontFamily=new FontFamily("Segoe UI");FontSize=14;
 var root=new StackPanel{Margin=new Thickness(34,28,34,24)};
 var lang=new Button{Content=Program.English?"Deutsch":"English",HorizontalAlignment=HorizontalAlignment.Right,Padding=new Thickness(8,3,8,3)};
 // The text is assigned once in the constructor, so switching language opens a fresh window with
 // the same target and mode and closes this one. The click is ignored during an operation because
 // Close would be cancelled anyway.
 lang.Click+=(_,__)=>{if(_working)return;Program.English=!Program.English;new SetupWindow(_target,_uninstall).Show();Close();};
 root.Children.Add(lang);
 var drawing=new DrawingGroup();
 // The stream and each d attribute are dereferenced with the null-forgiving operator, so a missing
 // resource or attribute throws during construction. Each path becomes a white-filled geometry
 // with no outline.
 using(var stream=Assembly.GetExecutingAssembly().GetManifestResourceStream("Civ7Logo")){
  var logo=XDocument.Load(stream!);
  // Matching on LocalName finds path elements whatever XML namespace they carry.
  foreach(var path in logo.Descendants().Where(e=>e.Name.LocalName=="path"))
   drawing.Children.Add(new GeometryDrawing(Brushes.White,null,Geometry.Parse(path.Attribute("d")!.Value)));
 }
 root.Children.Add(new Image{Source=new DrawingImage(drawing),Width=285,Height=50,HorizontalAlignment=HorizontalAlignment.Left,Margin=new Thickness(0,0,0,22)});
 root.Children.Add(new TextBlock{Text=uninstall?Program.T("Rundenkompass entfernen","Remove Rundenkompass"):Program.T("Dein Reich. Auf deinem PC.","Your empire. On your PC."),FontSize=26,FontWeight=FontWeights.SemiBold,Margin=new Thickness(0,0,0,12)});
 root.Children.Add(new TextBlock{Text=uninstall?Program.T("Die Programmdateien und Verknüpfungen werden entfernt. Eigene Protokolle und zusätzliche Dateien bleiben erhalten.","Program files and shortcuts will be removed. Your logs and additional files are kept."):Program.T("Civ VII Rundenkompass 2.2.0\n.NET, Node und das WebView2-Offline-Paket sind enthalten. Lokale Beratung funktioniert ohne KI. Codex ist optional.","Civ VII Rundenkompass 2.2.0\nIncludes .NET, Node and offline WebView2. Local advice works without AI. Codex is optional."),TextWrapping=TextWrapping.Wrap,LineHeight=23,Foreground=Brush("#B8CEC3"),Margin=new Thickness(0,0,0,18)});
 root.Children.Add(new TextBlock{Text=Program.T("INSTALLATIONSORDNER","INSTALLATION FOLDER"),Foreground=Brush("#E7BD72"),FontSize=10,FontWeight=FontWeights.Bold,Margin=new Thickness(0,0,0,7)});
 root.Children.Add(new TextBlock{Text=target,TextWrapping=TextWrapping.Wrap,FontSize=12,Margin=new Thickness(0,0,0,16)});
 // The box is hidden for uninstall. Its value is read only when installation starts.
 _desktop=new CheckBox{Content=Program.T("Zusätzlich eine Desktop-Verknüpfung erstellen","Also create a desktop shortcut"),Foreground=Foreground,Margin=new Thickness(0,0,0,16),Visibility=uninstall?Visibility.Collapsed:Visibility.Visible}; root.Children.Add(_desktop);
 root.Children.Add(new TextBlock{Text=uninstall?Program.T("Das Spiel selbst bleibt unverändert.","The game itself remains unchanged."):Program.T("Installation nur für dein Windows-Konto, ohne Administratorrechte. Die Spielverbindung setzt Civ VII und einen geladenen Spielstand mit aktiver UI-Debug-Schnittstelle voraus.","Installs for your Windows account without administrator rights. The game connection requires Civ VII and a loaded game with the UI debug interface enabled."),TextWrapping=TextWrapping.Wrap,FontSize=12,LineHeight=20,Foreground=Brush("#B8CEC3"),Margin=new Thickness(0,0,0,16)});
 _progress=new ProgressBar{Height=4,Minimum=0,Maximum=100,Foreground=Brush("#E7BD72"),Background=Brush("#26483D"),Margin=new Thickness(0,0,0,12)};root.Children.Add(_progress);
 _status=new TextBlock{Text=Program.T("Bereit.","Ready."),TextWrapping=TextWrapping.Wrap,MinHeight=40,FontSize=12,Foreground=Brush("#B8CEC3")};root.Children.Add(_status);
 var buttons=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right};
 var close=new Button{Content=Program.T("Schließen","Close"),Padding=new Thickness(18,9,18,9),Margin=new Thickness(0,0,12,0)};close.Click+=(_,__)=>Close();
 _action=new Button{Content=uninstall?Program.T("Deinstallieren","Uninstall"):Program.T("Installieren","Install"),Padding=new Thickness(20,9,20,9),Background=Brush("#E7BD72"),Foreground=Brush("#17202B"),FontWeight=FontWeights.SemiBold};_action.Click+=OnAction;
 // Cancelling Closing while _working keeps the Close button and the title-bar close from ending
 // the window mid-operation.
 buttons.Children.Add(close);buttons.Children.Add(_action);root.Children.Add(buttons);Content=root;Closing+=(_,e)=>{if(_working)e.Cancel=true;};
 }
 /// <summary>
 /// The method is async void because it is an event handler. Every exception from the worker is
 /// caught inside, so none escape to the dispatcher.
 /// </summary>
 async void OnAction(object sender,RoutedEventArgs e){
  // The checkbox is read here on the UI thread before Task.Run, because the worker cannot touch
  // controls. The Progress is created on the UI thread, so its callback updates _status there.
  if(_complete){if(!_uninstall)Process.Start(Path.Combine(_target,"Civ7Trainer.exe"));Close();return;}_working=true;_action.IsEnabled=false;_desktop.IsEnabled=false;_progress.IsIndeterminate=true;bool desktop=_desktop.IsChecked==true;var progress=new Progress<string>(value=>_status.Text=value);
  // On success the button is relabelled and is re-enabled in finally, so the next click takes the
  // _complete branch. On failure the exception is logged, its message is shown and the checkbox
  // becomes editable again.
  try{await Task.Run(()=>{Action<string> report=value=>((IProgress<string>)progress).Report(value);if(_uninstall)Program.Uninstall(_target,report);else Program.Install(_target,true,desktop,report);});_complete=true;_status.Text=_uninstall?Program.T("Deinstallation abgeschlossen.","Uninstall complete."):Program.T("Installation abgeschlossen. Rundenkompass ist jetzt im Startmenü verfügbar.","Installation complete. Rundenkompass is now available in the Start menu.");_action.Content=_uninstall?Program.T("Fertig","Done"):Program.T("Rundenkompass starten","Launch Rundenkompass");_progress.Value=100;}
  catch(Exception exception){Program.Log("ERROR: "+exception);_status.Text=exception.Message;_desktop.IsEnabled=true;}
  finally{_working=false;_action.IsEnabled=true;_progress.IsIndeterminate=false;}
 }
 /// <summary>
 /// Turns a hex colour such as "#132D27" into a brush through BrushConverter. A malformed string
 /// throws.
 /// </summary>
 static Brush Brush(string hex)=>(Brush)new BrushConverter().ConvertFromString(hex)!;
}
