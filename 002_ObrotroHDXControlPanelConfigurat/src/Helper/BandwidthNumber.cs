/*
 * Holds a bandwidth value as a float and formats it in the largest unit it exceeds: Gbps, Mbps,
 * Kbps or bps.
 */
using System;

namespace Obrotro.HDX.ControlPanel.Configuration.Helper
{
	public class BandwidthNumber
	{
		float bandwidth;

		public BandwidthNumber( float value )
		{
			bandwidth = value;
		}

		/// <summary>
		/// A long above 2^24 may lose precision when cast to float.
		/// </summary>
		public BandwidthNumber( long value )
		{
			bandwidth = ( float ) value;
		}

		public float Bandwidth
		{
			get { return bandwidth; }
			set { bandwidth = value; }
		}

		public override string ToString()
		{
			// Each comma just before the decimal point divides by 1000, so 2500000000 prints as
			// "2.5 Gbps"; the limits are strict, so exactly 1000 prints "1000 bps".
			if ( bandwidth > ( 1000 * 1000 * 1000 ) )
			{
				return String.Format( "{0:0,,,.##} Gbps", bandwidth );
			}
			else if ( bandwidth > ( 1000 * 1000 ) )
			{
				return String.Format( "{0:0,,.##} Mbps", bandwidth );
			}
			else if ( bandwidth > 1000 )
			{
				return String.Format( "{0:0,.##} Kbps", bandwidth );
			}
			else if ( bandwidth >= 0 )
			{
				return String.Format( "{0:0.##} bps", bandwidth );
			}

			// Reached for negative values and NaN, since every comparison above fails for them.
			return "???";
		}
	}
}
