/*
 * Builds the audio virtual channel's settings by running ctxaudioperf.exe from the Resources
 * folder, hidden and with redirected output, and parsing each output line into Attributes as it
 * arrives. The constructor blocks until the tool exits, so the handler has finished before enabled
 * is decided. Every raw line is also kept for DiagnosticData. Parsing depends on order: repeated
 * tokens fill output fields first, then input fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.HDX.ControlPanel.Configuration.Helper;

namespace Obrotro.HDX.ControlPanel.Configuration.VC
{
	/// <summary>
	/// Audio represents the Obrotro audio Virtual Channel in HDX.
	/// All properties in the Audio object can only be read, not writable.
	/// </summary>
	public class Audio: VirtualChannel
	{
		/// <summary>
		/// Every non-null line from the tool, kept in arrival order.
		/// </summary>
		List<string> outputLines = new List<string>();		

		public Audio()
		{
			try
			{
				base.Init( "Audio", null, "CtxAudioSvc" );

				Process ctxAudioPerf = new Process();
				ctxAudioPerf.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				ctxAudioPerf.StartInfo.RedirectStandardOutput = true;
				ctxAudioPerf.StartInfo.UseShellExecute = false;
				ctxAudioPerf.StartInfo.CreateNoWindow = true;
				ctxAudioPerf.StartInfo.FileName = Path.Combine( "Resources", "ctxaudioperf.exe" );
				ctxAudioPerf.OutputDataReceived += new DataReceivedEventHandler( ctxaudioperf_OutputDataReceived );
				ctxAudioPerf.Start();
				// From here, output lines arrive through OutputDataReceived, and a null line marks
				// the end of the stream.
				ctxAudioPerf.BeginOutputReadLine();
				// The parameterless WaitForExit also waits for asynchronous output handling to
				// finish, so Attributes is complete before the check below.
				ctxAudioPerf.WaitForExit();
				ctxAudioPerf.Close();

				// The channel counts as enabled only if an output codec line was parsed.
				if ( Attributes.ContainsKey( Properties.Resources.AUDIO_OUTPUT_CODEC ) )
				{
					enabled = true;
				}
				else
				{
					enabled = false;
				}
			}
			catch ( Exception e )
			{
				// Any failure, including a missing tool, is rethrown wrapped in the resource
				// message.
				throw new Exception( String.Format( Properties.Resources.FAIL_TO_INIT_AUDIO_CONFIG, e ) );
			}
		}

		public string[] DiagnosticData
		{
			get { return outputLines.ToArray(); }
		}

		private void ctxaudioperf_OutputDataReceived( object sender, DataReceivedEventArgs e )
		{
			try
			{
				if ( ( String ) e.Data != null )
				{
					outputLines.Add( e.Data );

					// The first bitrate line fills the output maximum, and the next one fills the
					// input maximum. The value is the text after the first ':', cut one character
					// before the first 'b'; for ": 64000 bps" that gives " 64000", which is
					// trimmed to 64000.
					if ( !Attributes.ContainsKey( Properties.Resources.AUDIO_OUTPUT_MAX_BITRATE )
						&& e.Data.Contains( Properties.Resources.AUDIO_BITRATE_TOKEN ) )
					{
						int index = e.Data.IndexOf( ':' );
						string BitrateString = e.Data.Substring( index + 1 );

						index = BitrateString.IndexOf( 'b' );
						if ( index > 0 )
							BitrateString = BitrateString.Substring( 0, index - 1 );

						Attributes[Properties.Resources.AUDIO_OUTPUT_MAX_BITRATE] = new BandwidthNumber( Single.Parse( BitrateString.Trim() ) );
					}
					else if ( !Attributes.ContainsKey( Properties.Resources.AUDIO_INPUT_MAX_BITRATE )
						&& e.Data.Contains( Properties.Resources.AUDIO_BITRATE_TOKEN ) )
					{
						int index = e.Data.IndexOf( ':' );
						string BitrateString = e.Data.Substring( index + 1 );

						index = BitrateString.IndexOf( 'b' );
						if ( index > 0 )
							BitrateString = BitrateString.Substring( 0, index - 1 );

						Attributes[Properties.Resources.AUDIO_INPUT_MAX_BITRATE] = new BandwidthNumber( Single.Parse( BitrateString.Trim() ) );
					}
					else if ( !Attributes.ContainsKey( Properties.Resources.AUDIO_OUTPUT_CODEC ) &&
						e.Data.Contains( Properties.Resources.AUDIO_CODEC_INUSE_TOKEN ) )
					{
						// The codec match ignores case; anything that is neither Speex nor Vorbis
						// is recorded as legacy.
						if ( e.Data.ToLower().Contains( "speex" ) )
							Attributes[Properties.Resources.AUDIO_OUTPUT_CODEC] = Properties.Resources.SPEEX;
						else if ( e.Data.ToLower().Contains( "vorbis" ) )
							Attributes[Properties.Resources.AUDIO_OUTPUT_CODEC] = Properties.Resources.VORBIS;
						else
							Attributes[Properties.Resources.AUDIO_OUTPUT_CODEC] = Properties.Resources.LEGACY;
					}
					else if ( !Attributes.ContainsKey( Properties.Resources.AUDIO_INPUT_CODEC )
						&& e.Data.Contains( Properties.Resources.AUDIO_CODEC_INUSE_TOKEN ) )
					{
						// The input codec is set only if an earlier capture line reported capture
						// enabled; otherwise this codec line is used up and nothing is stored.
						if ( Attributes.ContainsKey( Properties.Resources.AUDIO_CAPTURE_ENABLED )
							&& ( bool ) Attributes[Properties.Resources.AUDIO_CAPTURE_ENABLED] )
						{
							if ( e.Data.ToLower().Contains( "speex" ) )
								Attributes[Properties.Resources.AUDIO_INPUT_CODEC] = Properties.Resources.SPEEX;
							else if ( e.Data.ToLower().Contains( "vorbis" ) )
								Attributes[Properties.Resources.AUDIO_INPUT_CODEC] = Properties.Resources.VORBIS;
							else
								Attributes[Properties.Resources.AUDIO_INPUT_CODEC] = Properties.Resources.LEGACY;
						}
					}
					else if ( e.Data.Contains( Properties.Resources.AUDIO_CAPTURE_TOKEN ) )
					{
						// Any line containing "NO" marks capture as disabled and releases the
						// input counter under vcLock, resetting its maximum to -1.
						if ( e.Data.Contains( "NO" ) )
						{
							Attributes[Properties.Resources.AUDIO_CAPTURE_ENABLED] = false;
							lock ( vcLock )
							{
								if ( inputCounter != null )
								{
									inputCounter.Close();
									inputCounter = null;
									inputCounterDataMax = -1f;
								}
							}
						}
						else
						{
							Attributes[Properties.Resources.AUDIO_CAPTURE_ENABLED] = true;
						}
					}

				}
			}
			catch ( Exception ex )
			{
				// A bad line is traced and skipped, so later lines are still parsed.
				Trace.WriteLine( "Audio.ctxaudioperf_OutputDataReceived error: " + ex.Message + "\nReading line: " + e.Data );
			}
		}

		#region VC
		public override string Name
		{
			get { return Properties.Resources.AUDIO_VC_NAME; }
		}
		public override string Description
		{
			get { return Properties.Resources.AUDIO_VC_DESCRIPTION; }
		}

		#endregion
	}
}
