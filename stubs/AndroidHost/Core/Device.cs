// Stand-in for the phone: the UI thread and its queue, the activity back stack, the app's resources, permissions, and the device's commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
	public static partial class Device
	{
		public const int ScreenWidth = 1080;
		public const int ScreenHeight = 1920;

		static readonly object printLock = new object();
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		internal static readonly List<Activity> stack = new List<Activity>();
		static readonly List<Intent> launches = new List<Intent>();
		static readonly Dictionary<string, Permission> permissions = new Dictionary<string, Permission>();
		static readonly HashSet<string> denied = new HashSet<string>();
		static readonly Dictionary<string, Dictionary<string, int>> resourceIds = new Dictionary<string, Dictionary<string, int>>();
		static (Activity activity, string[] permissions, int code)? pendingRequest;
		static Dictionary<string, string> strings;
		static string appDir;
		static int uiThread = -1;
		internal static string outside;

		public static TextWriter Out { get; set; } = Console.Out;
		public static event Action Resetting;
		public static string DataDir { get; private set; }
		public static Assembly App { get; private set; }
		public static bool IsUiThread => Environment.CurrentManagedThreadId == uiThread;
		public static Activity TopActivity => stack.LastOrDefault();

		public static void Print(string line)
		{
			lock (printLock)
				Out.WriteLine(line);
		}

		// Resets all host state, then creates the [Application] class on the calling thread, which becomes the UI thread.
		public static void Boot(Assembly app, string dataDir)
		{
			Resetting?.Invoke();
			queue.Clear();
			stack.Clear();
			lock (launches)
				launches.Clear();
			permissions.Clear();
			denied.Clear();
			resourceIds.Clear();
			pendingRequest = null;
			strings = null;
			outside = null;
			PackageManager.instance = null;
			Application.Context = null;
			App = app;
			appDir = Path.GetDirectoryName(app.Location);
			DataDir = Path.GetFullPath(dataDir);
			Directory.CreateDirectory(DataDir);
			uiThread = Environment.CurrentManagedThreadId;
			if (File.Exists(PermissionsFile))
				foreach (var l in File.ReadAllLines(PermissionsFile).Select(l => l.Split(' ')))
				{
					permissions[l[0]] = (Permission)int.Parse(l[1]);
					if (l.Length > 2)
						denied.Add(l[0]);
				}
			var type = app.GetTypes().First(t => t.IsDefined(typeof(ApplicationAttribute)) && typeof(Application).IsAssignableFrom(t));
			var application = (Application)Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			Application.Context = application;
			application.OnCreate();
		}

		// The launcher starts the MainLauncher activity when the app shows nothing.
		public static void Launch()
		{
			outside = null;
			if (stack.Count > 0)
			{
				Post(Settle);
				return;
			}
			var main = ActivityTypes().First(t => Info(t).MainLauncher);
			StartFrom(new Intent(Application.Context, main) { Action = "android.intent.action.MAIN" });
		}

		public static void Start(string activityClassName, IDictionary<string, string> extras)
		{
			var type = ActivityTypes().FirstOrDefault(t => t.Name == activityClassName || t.FullName == activityClassName)
				?? throw new ArgumentException("no activity " + activityClassName);
			var intent = new Intent(Application.Context, type).AddFlags(ActivityFlags.NewTask);
			foreach (var kv in extras)
				intent.PutExtra(kv.Key, kv.Value);
			outside = null;
			StartFrom(intent);
		}

		static IEnumerable<Type> ActivityTypes() => App.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && t.IsDefined(typeof(ActivityAttribute)));

		static ActivityAttribute Info(Type activity) => activity.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();

		public static void Post(Action action)
		{
			queue.Enqueue(action);
		}

		// Runs the queued work until nothing has come for a while (or the cap), so the app's own threads can post back.
		public static void RunUntilIdle()
		{
			var total = Stopwatch.StartNew();
			var idle = Stopwatch.StartNew();
			while (idle.ElapsedMilliseconds < 800 && total.ElapsedMilliseconds < 5000)
				if (RunNext())
					idle.Restart();
		}

		public static void Wait(double seconds)
		{
			var until = DateTime.UtcNow.AddSeconds(seconds);
			while (DateTime.UtcNow < until)
				RunNext();
		}

		// Runs the next queued action, or sleeps a moment when there is none.
		// An exception on the UI thread ends the app, as on a phone: the device prints it and shows nothing more.
		static bool RunNext()
		{
			if (!queue.TryDequeue(out var action))
			{
				Thread.Sleep(5);
				return false;
			}
			try
			{
				action();
			}
			catch (Exception ex)
			{
				// A crash on Android ends the whole process. Here only the host's queue, back
				// stack and pending starts are dropped, so the app's own objects and static fields
				// stay in memory until the next Boot.
				Print("app stopped: " + ex.GetType().Name + ": " + ex.Message);
				Console.Error.WriteLine(ex);
				queue.Clear();
				foreach (var a in stack)
					a.destroyed = true;
				stack.Clear();
				lock (launches)
					launches.Clear();
			}
			return true;
		}

		#region Activities

		internal static void StartFrom(Intent intent)
		{
			lock (launches)
				launches.Add(intent);
			Post(Settle);
		}

		// Runs the pending starts, then takes finished activities off the stack and resumes the one on top.
		internal static void Settle()
		{
			while (true)
			{
				Intent next;
				lock (launches)
				{
					if (launches.Count == 0)
						break;
					next = launches[0];
					launches.RemoveAt(0);
				}
				Open(next);
			}
			foreach (var a in stack.Where(a => a.finishing).ToList())
				Remove(a);
			var top = TopActivity;
			if (top != null && !top.resumed && outside == null)
				top.PerformResume();
		}

		static void Remove(Activity a)
		{
			a.PerformPause();
			stack.Remove(a);
			a.PerformDestroy();
		}

		static void Leave(Activity top)
		{
			if (top == null)
				return;
			top.PerformPause();
			if (Info(top.GetType()).NoHistory)
				top.finishing = true;
		}

		static void Open(Intent intent)
		{
			var top = TopActivity;
			if (intent.Component == null)
			{
				Leave(top);
				outside = intent.Action;
				return;
			}
			var type = intent.Component;
			var info = Info(type);
			Activity existing = null;
			// Only the launch mode and the SingleTop flag are read. NewTask and ClearTop have no
			// effect, and there is one stack instead of separate tasks, so a SingleTask activity
			// is looked for on that stack alone.
			if (info.LaunchMode == LaunchMode.SingleTask)
				existing = stack.LastOrDefault(a => a.GetType() == type && !a.finishing);
			else if ((info.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop)) && top != null && top.GetType() == type && !top.finishing)
				existing = top;
			outside = null;
			if (existing != null)
			{
				// Already on the stack: whatever is above it goes, then it gets the intent between pause and resume.
				foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).ToList())
					Remove(above);
				existing.PerformPause();
				existing.PerformNewIntent(intent);
				if (!existing.finishing)
					existing.PerformResume();
				return;
			}
			Leave(top);
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			stack.Add(activity);
			activity.PerformCreate();
			if (!activity.finishing && TopActivity == activity)
				activity.PerformResume();
		}

		internal static void SyncSurfaces(Activity activity)
		{
			if (activity == null || !activity.resumed || activity != TopActivity || outside != null)
				return;
			foreach (var s in activity.Window.DecorView.All().OfType<SurfaceView>().Where(s => s.Shown))
				s.SetSurface(true);
		}

		internal static void DestroySurfaces(Activity activity)
		{
			foreach (var s in activity.Window.DecorView.All().OfType<SurfaceView>())
				s.SetSurface(false);
		}

		#endregion

		#region Resources

		internal static string AppFile(string relativePath) => Path.Combine(appDir, relativePath);

		static Type ResourceClass(string kind) => App.GetType("BralaVel.Resource+" + kind) ?? throw new Android.Content.Res.Resources.NotFoundException("no resource class " + kind);

		static Dictionary<string, int> Ids(string kind)
		{
			if (!resourceIds.TryGetValue(kind, out var ids))
				resourceIds[kind] = ids = ResourceClass(kind).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null));
			return ids;
		}

		// The int of a resource by its name (kind: Layout, Id, Drawable, String), from the app's generated Resource class.
		internal static int ResourceId(string kind, string name)
		{
			return Ids(kind).TryGetValue(name, out var id) ? id : throw new Android.Content.Res.Resources.NotFoundException("Resource " + kind + "." + name + " not found");
		}

		internal static string ResourceName(string kind, int id)
		{
			return Ids(kind).FirstOrDefault(kv => kv.Value == id).Key ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		// The file of a layout or drawable resource; a missing one throws.
		internal static string ResourceFile(string folder, int id)
		{
			var name = ResourceName(folder == "layout" ? "Layout" : "Drawable", id);
			foreach (var ext in new[] { ".xml", ".png", ".jpg" })
			{
				var path = AppFile("Resources/" + folder + "/" + name + ext);
				if (File.Exists(path))
					return path;
			}
			throw new Android.Content.Res.Resources.NotFoundException("Resource file " + folder + "/" + name + " not found");
		}

		internal static string ResourceString(int id)
		{
			strings ??= XDocument.Load(AppFile("Resources/values/strings.xml")).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
			var name = ResourceName("String", id);
			return strings.TryGetValue(name, out var s) ? s : throw new Android.Content.Res.Resources.NotFoundException("String resource " + name);
		}

		// Name of a view id for the screen, or null when the view has none from the app.
		static string IdName(View v) => Ids("Id").FirstOrDefault(kv => kv.Value == v.Id).Key;

		#endregion

		#region Permissions

		static string[] Perms(string perm) => perm switch
		{
			"camera" => new[] { Android.Manifest.Permission.Camera },
			"location" => new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation },
			_ => throw new ArgumentException("unknown permission " + perm)
		};

		// Answers stay with the installed app: they are kept beside its data.
		static string PermissionsFile => Path.Combine(DataDir, ".permissions");

		public static Permission PermissionOf(string permission) => permissions.TryGetValue(permission, out var p) ? p : Permission.Denied;

		internal static bool WasDenied(string permission) => denied.Contains(permission);

		// Granted ones are answered at once; otherwise the request waits for the device's grant or deny.
		internal static void RequestPermissions(Activity activity, string[] perms, int code)
		{
			if (perms.All(p => PermissionOf(p) == Permission.Granted))
			{
				Deliver(activity, perms, code);
				return;
			}
			pendingRequest = (activity, perms, code);
			Print("permission request: " + string.Join(", ", perms.Select(p => p.Substring(p.LastIndexOf('.') + 1))));
		}

		public static void Grant(string perm) => Answer(perm, Permission.Granted);

		public static void Deny(string perm) => Answer(perm, Permission.Denied);

		static void Answer(string perm, Permission answer)
		{
			// "location" answers fine and coarse location together. On Android 12 and later a user
			// can grant approximate location without precise.
			foreach (var p in Perms(perm))
			{
				permissions[p] = answer;
				if (answer == Permission.Denied)
					denied.Add(p);
			}
			File.WriteAllLines(PermissionsFile, permissions.Select(kv => kv.Key + " " + (int)kv.Value + (denied.Contains(kv.Key) ? " denied" : "")));
			if (pendingRequest is { } r && r.permissions.Intersect(Perms(perm)).Any())
			{
				pendingRequest = null;
				Deliver(r.activity, r.permissions, r.code);
			}
		}

		static void Deliver(Activity activity, string[] perms, int code)
		{
			Post(() => activity.OnRequestPermissionsResult(code, perms, perms.Select(PermissionOf).ToArray()));
		}

		#endregion

		#region Commands

		static Activity Top => outside == null ? TopActivity ?? throw new InvalidOperationException("no screen is showing") : throw new InvalidOperationException("an outside screen is showing: " + outside);

		// The top activity's class name, then each shown view with an id; a list's rows follow it with their positions.
		public static string Screen()
		{
			if (outside != null)
				return "outside: " + outside;
			var top = TopActivity;
			if (top == null)
				return "(no screen)";
			var sb = new StringBuilder(top.GetType().Name + "\n");
			Describe(top.Window.DecorView, sb, "");
			return sb.ToString().TrimEnd('\n');
		}

		static void Describe(View v, StringBuilder sb, string indent)
		{
			if (v.Visibility != ViewStates.Visible)
				return;
			var id = IdName(v);
			if (id != null)
				sb.Append(indent + id + " " + v.GetType().Name + " \"" + (v as TextView)?.Text + "\"\n");
			if (v is ListView list)
			{
				for (var p = 0; p < list.children.Count; p++)
				{
					var row = list.children[p];
					if (list.IsHeader(row))
					{
						sb.Append(indent + "  [" + p + "] (header)\n");
						Describe(row, sb, indent + "    ");
					}
					else if (row.Visibility == ViewStates.Visible)
						sb.Append(indent + "  [" + p + "] " + string.Join(" | ", Texts(row)) + "\n");
				}
			}
			else if (v is ViewGroup g)
				foreach (var c in g.children)
					Describe(c, sb, indent);
		}

		static IEnumerable<string> Texts(View v)
		{
			if (v.Visibility != ViewStates.Visible)
				return Enumerable.Empty<string>();
			if (v is TextView t)
				return t.Text.Length > 0 ? new[] { t.Text } : Enumerable.Empty<string>();
			return v is ViewGroup g ? g.children.SelectMany(Texts) : Enumerable.Empty<string>();
		}

		static T Find<T>(string id) where T : View
		{
			var found = Top.Window.DecorView.All().Where(v => v.Shown && IdName(v) == id).ToList();
			if (found.Count == 0)
				throw new ArgumentException("no shown view " + id);
			return found.OfType<T>().FirstOrDefault() ?? throw new ArgumentException(id + " is a " + found[0].GetType().Name);
		}

		public static void Click(string id)
		{
			Find<View>(id).PerformClick();
		}

		public static void Type(string id, string text)
		{
			var edit = Find<EditText>(id);
			edit.RequestFocus();
			edit.Text = text;
		}

		// The shown list, when it has a row at the position.
		static ListView ListWithRow(string listId, int position)
		{
			var list = Find<ListView>(listId);
			return list.GetChildAt(position - list.FirstVisiblePosition) != null ? list : throw new ArgumentException("no row " + position);
		}

		public static void Item(string listId, int position)
		{
			ListWithRow(listId, position).PerformItemClick(position);
		}

		// A fling across the row: down, moves, up, through the activity's touch dispatch.
		public static void Swipe(string dir, string listId, int position)
		{
			var list = ListWithRow(listId, position);
			if (dir != "left" && dir != "right")
				throw new ArgumentException("swipe left or right");
			var y = list.GetY() + (position - list.FirstVisiblePosition) * ListView.RowHeight + ListView.RowHeight / 2f;
			float from = dir == "right" ? 100 : ScreenWidth - 100, to = ScreenWidth - from;
			var top = Top;
			var t0 = Environment.TickCount64;
			// The events go straight to the activity's dispatch one after another. Their times are
			// 25 ms apart, though no time passes between them.
			top.DispatchTouchEvent(new MotionEvent(t0, MotionEventActions.Down, from, y));
			for (var i = 1; i < 4; i++)
				top.DispatchTouchEvent(new MotionEvent(t0 + i * 25, MotionEventActions.Move, from + (to - from) * i / 4, y));
			top.DispatchTouchEvent(new MotionEvent(t0 + 100, MotionEventActions.Up, to, y));
		}

		public static void Back()
		{
			if (outside != null)
			{
				outside = null;
				Post(Settle);
				return;
			}
			Top.OnBackPressed();
		}

		public static void Menu()
		{
			Top.OnPrepareOptionsMenu(new Menu());
		}

		#endregion
	}
}

namespace Android.Content.Res
{
	public partial class Resources
	{
		public partial class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}
}
