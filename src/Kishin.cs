using UnityEngine;

/// <summary>
/// Kishin plays our next five moves for us: Run asks the server with GOD on our turn, and the
/// server sends each move as a move of ours. A run spends one of the game's points; a cancelled
/// run costs nothing.
/// </summary>
public static class Kishin
{
	const int MoveMax = 5;

	static int points;
	static int spent;
	static int moved;
	static bool running;

	/// <summary>
	/// Set with GodCancel when the server refuses a run; the run ends at once.
	/// </summary>
	public static bool stop;
	/// <summary>
	/// Why the last run was refused ("BUSY", "RESIGN"), empty when none was.
	/// </summary>
	public static string reason = string.Empty;

	public static void Init(int godPoints)
	{
		points = godPoints;
		spent = 0;
		moved = 0;
		running = false;
		stop = false;
		reason = string.Empty;
	}

	public static bool IsRunning()
	{
		return running && !stop;
	}

	public static int GodPoint()
	{
		return points - spent;
	}

	public static void Run()
	{
		if (IsRunning() || GlobalManager.GameSt != GlobalManager.State.STM)
		{
			return;
		}
		running = true;
		stop = false;
		reason = string.Empty;
		moved = 0;
		spent++;
		Voice.Play(Voice.List.System_kishin);
		MyTcpip.Send("GOD");
	}

	public static void GodCancel(string why)
	{
		if (running)
		{
			spent--;
		}
		running = false;
		reason = why;
	}

	/// <summary>
	/// One of our moves played by Kishin; after the fifth the turn is ours again.
	/// </summary>
	public static void Moved()
	{
		if (++moved >= MoveMax)
		{
			running = false;
		}
	}
}
