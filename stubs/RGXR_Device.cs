// Stand-in for the XR device layer's device id, which these machines lack. Remote presses pass -1.
public enum RGXR_Device
{
	LeftHand,
	RightHand
}
