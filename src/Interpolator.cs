/// <summary>
/// Maps animation progress t to an eased value for keyframe lookup.
/// </summary>
public interface Interpolator
{
    float Interpolate(float t);
}
