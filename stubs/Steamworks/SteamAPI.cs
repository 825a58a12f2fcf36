// Stands in for Steam (Steamworks): users, friends and the delivery of call results, kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// Starts the API and delivers the results of earlier calls. The host also signs in as any user,
	/// makes users friends and clears all state between runs.
	/// </summary>
	public static class SteamAPI
	{
		internal static readonly List<string> s_users = new List<string>(); // persona names; a user's id is its index + 1
		internal static readonly HashSet<(ulong, ulong)> s_friends = new HashSet<(ulong, ulong)>();
		internal static ulong s_user;
		internal static readonly Dictionary<ulong, Action<object, bool>> s_waiting = new Dictionary<ulong, Action<object, bool>>();
		private static readonly List<(ulong handle, object result, bool failure)> s_results = new List<(ulong, object, bool)>();
		private static ulong s_lastCall;

		static SteamAPI()
		{
			SignIn(Environment.UserName);
		}

		public static bool Init()
		{
			return true;
		}

		/// <summary>Delivers the results queued so far, in call order, to the CallResults set to them.</summary>
		public static void RunCallbacks()
		{
			var due = s_results.ToArray();
			s_results.Clear();
			foreach (var (handle, result, failure) in due)
				if (s_waiting.Remove(handle, out Action<object, bool> deliver))
					deliver(result, failure);
		}

		/// <summary>Signs in as the user of that persona name, who becomes known if new.</summary>
		public static void SignIn(string name)
		{
			s_user = User(name);
		}

		public static void MakeFriends(string name, string other)
		{
			ulong a = User(name), b = User(other);
			s_friends.Add((a, b));
			s_friends.Add((b, a));
		}

		/// <summary>Forgets users, friends, boards, achievements and pending results, and signs in as the machine's user.</summary>
		public static void Reset()
		{
			s_users.Clear();
			s_friends.Clear();
			s_waiting.Clear();
			s_results.Clear();
			SteamUserStats.Clear();
			SteamManager.Initialized = false;
			SignIn(Environment.UserName);
		}

		internal static ulong User(string name)
		{
			if (!s_users.Contains(name))
				s_users.Add(name);
			return (ulong) s_users.IndexOf(name) + 1;
		}

		internal static SteamAPICall_t Queue(object result, bool failure)
		{
			s_results.Add((++s_lastCall, result, failure));
			return new SteamAPICall_t { m_SteamAPICall = s_lastCall };
		}
	}

	/// <summary>
	/// Calls back with the result of the call it was last set to; setting it again drops what was pending.
	/// </summary>
	public class CallResult<T>
	{
		private ulong m_handle;

		public void Set(SteamAPICall_t handle, Action<T, bool> func)
		{
			SteamAPI.s_waiting.Remove(m_handle);
			m_handle = handle.m_SteamAPICall;
			SteamAPI.s_waiting[m_handle] = (result, failure) => func((T) result, failure);
		}
	}

	/// <summary>Names the signed-in user and the other users the stand-in knows.</summary>
	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return GetFriendPersonaName(new CSteamID { m_SteamID = SteamAPI.s_user });
		}

		public static string GetFriendPersonaName(CSteamID user)
		{
			ulong id = user.m_SteamID;
			return id >= 1 && id <= (ulong) SteamAPI.s_users.Count ? SteamAPI.s_users[(int) id - 1] : "";
		}
	}

	/// <summary>The handle of an asynchronous call.</summary>
	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
	}

	/// <summary>A user's id.</summary>
	public struct CSteamID
	{
		public ulong m_SteamID;
	}
}
