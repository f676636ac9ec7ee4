// Its int value crosses the network (WolfWalker.NetworkChangeAction): every peer needs this order.
public enum WolfAction
{
	Idle,
	Trot,
	Gallop,
	Backwards,
	TurnInPlace,
	Leap,
	GallopLeap,
	Howl,
	Bow,
	WagTail,
	Eat,
	Urinate,
	Bite,
	GallopBite
}
