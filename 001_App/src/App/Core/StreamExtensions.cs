namespace App.Core {
	using System;
	using System.Linq;
	using System.IO;
	using System.Security.Cryptography;

	public static class StreamExtensions {
		/// <summary>
		/// Read out an entire Stream to a string
		/// </summary>
		/// <param name="asStream">asStream.</param>
		public static String ReadAllText( Stream asStream ) {
			// Disposing the reader also closes asStream. Reading starts at the stream's current
			// position.
			using( var reader = new StreamReader( asStream ) ) {
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Write a string to the stream
		/// </summary>
		/// <param name="asStream">asStream to write to</param>
		/// <param name="text">text to write</param>
		public static void WriteAllText( Stream asStream, String text ) {
			// Disposing the writer closes asStream, so it cannot be used after this call.
			// StreamWriter(Stream) writes UTF-8 without a byte order mark.
			using( var writer = new StreamWriter( asStream ) ) {
				writer.Write( text );
				writer.Flush();
			}
		}

		[Obsolete( "Unity/mono is throwing an argument exception at base64Transform.TransformBlock" )]
		public static void ConvertToBase64( Stream asStream, ref Stream asBase64 ) {
			// Transform the stream to a base64 stream to prevent it getting mangled.
			var base64Transform = new ToBase64Transform();
			var outputBuffer    = new byte[base64Transform.OutputBlockSize];
			
			// read from the start of the stream
			asStream.Seek( 0, SeekOrigin.Begin );
			
			// Read the asStream
			var s = new byte[asStream.Length];
			
			asStream.Read( s, 0, s.Length );
			
			// perform the transformation
			if ( !base64Transform.CanTransformMultipleBlocks ) {
				int inputOffset    = 0;
				int finalSliceSize = base64Transform.InputBlockSize;
				
				while ( s.Length - inputOffset > finalSliceSize ) {
					base64Transform.TransformBlock( s, inputOffset, finalSliceSize, outputBuffer, 0 );
					inputOffset += finalSliceSize;
					
					asBase64.Write( outputBuffer, 0, base64Transform.OutputBlockSize );
				}
				
				outputBuffer = base64Transform.TransformFinalBlock( s, inputOffset, s.Length - inputOffset );
				
				asBase64.Write( outputBuffer, 0, outputBuffer.Length );
			} else {
				outputBuffer = base64Transform.TransformFinalBlock( s, 0, s.Length );
				
				asBase64.Write( outputBuffer, 0, outputBuffer.Length );
			}
			
			if ( !base64Transform.CanReuseTransform )
				base64Transform.Clear();
		}
		
		#region CopyTO's

		public static void CopyStreamTo( this Stream source, Stream destination, bool resize )
		{
			// The buffer is sized to the bytes remaining, up to 8192; with 3000 bytes left it is
			// 3000 bytes. With nothing left it is empty, the first Read returns 0 and nothing is
			// copied.
			var bufferLength = source.CanSeek ? Math.Min( (int)(source.Length - source.Position), 8192 ) : 8192;
			var buffer = new byte[bufferLength];
			
			// The length is set to the whole source length, not the remainder, and writing
			// restarts at position 0.
			if ( resize && destination.CanSeek )
			{
				destination.SetLength( source.Length );
				destination.Position = 0;
			}
			
			int read;
			
			while ( (read = source.Read( buffer, 0, buffer.Length )) > 0 )
			{
				destination.Write( buffer, 0, read );
			}
		}

		/// <param name="source">Stream to write from</param>
		/// <param name="destination">Stream to write to</param>
		/// <param name="resize">Whether to resize the stream based on the source stream</param>
		public static void CopyMemoryTo( this MemoryStream source, Stream destination, bool resize ) {
			if ( resize && destination.CanSeek ) {
				destination.SetLength( source.Length );
				destination.Position = 0;
			}
			
			// GetBuffer avoids a copy but throws when the stream's buffer is not publicly visible.
			// Bytes from Position to Length are written, and the source position is not advanced.
			destination.Write( source.GetBuffer(), (int)source.Position, (int)(source.Length - source.Position) );
		}
		
		/// <param name="source">Stream to write from</param>
		/// <param name="destination">Stream to write to</param>
		/// <param name="resize">Whether to resize the stream based on the source stream</param>
		public static void CopyToMemory( this Stream source, MemoryStream destination, bool resize ) {
			if ( source.CanSeek ) {
				// The destination grows to hold the remaining source bytes after its own position,
				// and they are read straight into its buffer. At destination position 10 with 50
				// bytes left, the length becomes 60 and bytes 10 to 59 are filled. resize is not
				// used on this path.
				var writeOffset = (int)destination.Position;
				var totalLen    = (int)(source.Length - source.Position) + writeOffset;
				
				destination.SetLength( totalLen );
				
				for ( ; writeOffset < totalLen; writeOffset += source.Read( destination.GetBuffer(), writeOffset, totalLen - writeOffset ) ) {
				}
			} else {
				CopyStreamTo( source, destination, resize );
			}
		}

		#endregion

		/// <summary>
		/// Finds the byte[] of the stream, and will react uniquely on memory streams to
		/// decrease the copy performance.
		/// </summary>
		/// <param name="stream">The stream whose bytes will be returned</param>
		public static byte[] ToByteArray( this Stream stream ) {
			// short circuit for the MemoryStream type since we simply want the internal bytes
			var asMemoryStream = stream as MemoryStream;
			
			// ToArray copies the whole content whatever the Position, while other streams give
			// only the bytes from their current position.
			if ( asMemoryStream != null )
				return asMemoryStream.ToArray();
			
			// for stream classes which are not MemoryStream, we need to copy the contents to a new MemoryStream
			//	before writing its internal bits to the array.
			var buffer = new byte[16384];
			
			using( var memoryStream = new MemoryStream() ) {
				int read;
				
				while ( (read = stream.Read( buffer, 0, buffer.Length )) > 0 ) {
					memoryStream.Write( buffer, 0, read );
				}
				
				return memoryStream.ToArray();
			}
		}
	}
}
