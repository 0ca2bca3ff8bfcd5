/// <summary>
/// Animated sprite stepped by time and linked to previous and next animatables.
/// </summary>
public interface ISpriteAnimatable
{
	bool StepAnim( float time );

	ISpriteAnimatable prev { get; set; }
	ISpriteAnimatable next { get; set; }
}
