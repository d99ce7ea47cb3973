/*
 * Wraps a long in a reference type: implicit conversions both ways let Ordinates take part in long
 * arithmetic, while null marks an ordinate that does not apply.
 */
using System;

namespace FreeGo
{
        [Serializable]
	    public class Ordinate
	    {
		    private long Value;

		    public Ordinate(long l)
		    {
			    Value=l;
		    }
	
		    public static implicit operator long(Ordinate o)
		    {
			    return o.Value;
		    }

		    public static implicit operator Ordinate(long l)
		    {
			    return new Ordinate(l);
		    }
	    }
}
