using System;
using Common2;
namespace App.Core {
	public struct FloatRange {
		public float From;
		public float To;
		public float Span() {
			// Always non-negative, e.g. From 5 and To 2 give 3.
			return Math.Abs(From-To);
		}
		public FloatRange (float from, float to) {
			From = from;
			To = to;
		}
		public float Lerp(float t) {
			return FloatMath.B(From, To, t);
		}
	}
	public class Interpolator {
		public static ClientConfig Lerp(ClientConfig from, ClientConfig to, float t) {
			return from + (to - from) * t;
		}
	}
	public class Polyline{
		private ClientConfig[] points;
	    private float[] segmentLengths;
	    private float totalLength;
		public float TotalLength() {
	        return totalLength;
	    }
	    public ClientConfig[] Points() {
			return points;
	    }
		public Polyline(ClientConfig[] points) {
			this.points = points;

			totalLength = 0f;
			// One segment per adjacent pair of points. A single point gives no segments: PointAt
			// then returns that point, and TangentAt needs at least two points.
			segmentLengths = new float[points.Length - 1];
			for (int i = 0; i < points.Length - 1; i++) {
				float distance = Geometry.A(points[i], points[i + 1]);
				totalLength += distance;
				segmentLengths[i] = distance;
			}
		}
		public ClientConfig PointAt(float percentage) {
			// For example, segment lengths 2, 3 and 5 give a total of 10. Then 0.45 maps to
			// distance 4.5, which falls in the second segment at (4.5-2)/3 ≈ 0.83 of its length.
			percentage = Math.Min(Math.Max(percentage, 0F), 1F);
			float point = percentage * TotalLength();
			float previous_distances = 0.0f;
			for (int i = 0; i < segmentLengths.Length; i++) {
				// The strict < makes zero-length segments never match, so the division below never
				// divides by zero. It also sends percentage 1 past the loop to the last point.
				if (point < previous_distances + segmentLengths[i]) {
					ClientConfig p1 = Points()[i];
					ClientConfig p2 = Points()[i + 1];
					float p = ((point - previous_distances)/segmentLengths[i]);
					return p1+(p2-p1)*p;
				}
				previous_distances += segmentLengths[i];
			}
			return Points()[Points().Length - 1];
		}
		public ClientConfig TangentAt(float percentage) {
			percentage = Math.Min(Math.Max(percentage, 0F), 1F);
			float point = percentage * TotalLength();
			float previous_distances = 0.0f;
			for (int i = 0; i < segmentLengths.Length; i++) {
				if (point < previous_distances + segmentLengths[i]) {
					ClientConfig p1 = Points()[i];
					ClientConfig p2 = Points()[i + 1];
					// Not normalised: the length equals the segment's length.
					return p2-p1;
				}
				previous_distances += segmentLengths[i];
			}
			return Points()[Points().Length - 1]-Points()[Points().Length - 2];
		}
	}
	public struct IndexRange {
		public int StartIndex;
		public int EndIndex;
		public int Length() {
			// Always non-negative, e.g. 3 and 7 give 4.
			return Math.Abs(StartIndex-EndIndex);
		}	
		public IndexRange (int start, int end) {
			StartIndex = start;
			EndIndex = end;
		}
	}
	public class MagicDivision{
		/// <summary>
		/// Finds magic and shift such that i/divisor == (i*magic)&gt;&gt;shift for dividends up to
		/// |dividend|. For dividend 5 and divisor 3 the result is magic 3, shift 3, since shift 2
		/// with magic 2 fails at 5.
		/// </summary>
		public static bool TryComputeMagic(long dividend,long divisor, out long magic, out int shift) {
			dividend = Math.Abs(dividend);
			divisor = Math.Abs(divisor);
			bool ret = false;
			magic = -1;shift = -1;
			if(divisor==0L) return false;
			// Every quotient below the divisor is 0, so magic 0 satisfies the identity.
			if (dividend < divisor) {
				magic = 0L;
				shift = 0;
				return true;
			}
			for (int i=0;i<=63;i++) {
				// A power of two needs no multiplier: magic 1 and shift i is a plain shift.
				if (divisor==1L<<i) {
					magic = 1;
					shift = i;
					return true;
				}
			}
			shift = 1;
			while (shift <= 62) {
				if ((1L<<shift)>divisor) {
					magic = (((1L<<shift)/divisor)+1);
					ret = true;
					// Below a million every dividend from |dividend| down to 1 is checked. Above
					// that, only three values near the top are checked.
					if (dividend < 1000000) {
						for(long i=dividend;i>=1;i = i - 1){
							if(i/divisor != (i*magic)>>shift) {
								ret = false;	
								break;
							}
						}
					}else{
						var upper = ((dividend/divisor)+1)*divisor;
							if((upper-1)/divisor != ((upper-1)*magic)>>shift
								||upper/divisor != (upper*magic)>>shift
								||dividend/divisor != (dividend*magic)>>shift) { //even verifying the upper end
								ret = false;
							}
					}
					if (ret) {
						break;
					}
				}
				shift = shift + 1;
			}
			// When false, magic and shift hold the last candidate tried, not a usable pair.
			return ret;
		}
	}
}
