namespace BRIREVAN.Animations {
	/// <summary>
	/// Something that plays over time and can tell whether it is still playing.
	/// </summary>
	public interface IAnimation {
		void Play();
		bool IsRunning { get; }
	}
}
