/*
 * Metadata that blends with another metadata by factor f, returned either boxed as object or as U.
 */
using UnityEngine;


namespace FluffyUnderware.Curvy {
	public interface ICurvyInterpolatableMetadata : ICurvyMetadata {
		object InterpolateObject(ICurvyMetadata b, float f);
		object Value {get;}
	}
	
	public interface ICurvyInterpolatableMetadata<U> : ICurvyInterpolatableMetadata {
		U Interpolate(ICurvyMetadata b, float f);
	}
	
}
