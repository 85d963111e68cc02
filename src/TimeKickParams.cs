/*
 * The settings of one time kick, handed from one ramp to the next through iTween's
 * oncompleteparams: sc is the time scale to speed up to; rb, ru and rd are the durations in real
 * seconds of the three ramps (slowing to a crawl, speeding up to sc, easing back to 1); de is the
 * delay before the first ramp.
 */

public class TimeKickParams {
	public float sc;
	public float rd;
	public float ru;
	public float rb;
	public float de;
}
