// Stand-in for the Unity engine enums used by src/, with Unity's numeric values so that
// serialized fields (ints) read back the same keys.
namespace UnityEngine {
	public enum KeyCode {
		None = 0, Escape = 27, Space = 32,
		Alpha1 = 49, Alpha2 = 50,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		KeypadMinus = 269, KeypadPlus = 270,
		RightArrow = 275, LeftArrow = 276,
		F1 = 282
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum Space { Self = 1 }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4 }
	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Below = 4 }
}
