/*
 * Lets the multiplexer write its output into any Stream it is given. Closing the sink closes that
 * stream.
 */
using AlteZo;
using System;
using System.IO;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    public class StreamMultiplexerDataSink : MultiplexerDataSink
    {
        private Stream outputStream;

        public StreamMultiplexerDataSink(Stream stream)
        {
            this.outputStream = stream;
        }

        public int dataSinkWrite(Byte[] buf, int len)
        {
            this.outputStream.Write(buf, 0, len);
            // Stream.Write either writes every byte or throws, so len is reported as written.
            return len;
        }

        public void Close()
        {
            this.outputStream.Close();
        }
    }
}
