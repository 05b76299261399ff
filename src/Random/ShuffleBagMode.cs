namespace BRIREVAN
{
	/// <summary>
	/// What a shuffle bag does when its contents run dry: AutoRefill refills from the full bag and
	/// draws at random; SequenceRepeat refills and draws in order again; SequenceThenAuto draws the
	/// start tokens in order once, then switches to AutoRefill over the reserve bag; SingleShot
	/// stays empty. Read from level JSON by name.
	/// </summary>
	public enum ShuffleBagMode
	{
		AutoRefill,
		SequenceRepeat,
		SequenceThenAuto,
		SingleShot
	}
}
