/*
 * Splits a stream made of header blocks, each followed by a body, and returns the bodies one by
 * one. GetNextData alternates two states: without a header, ReadHeader scans CRLF-terminated lines
 * from currentPos for the length, content type, timestamps and query id, and an empty line ends
 * the header once a positive length is known. With a header, it waits until contentLength bytes
 * are buffered, copies them out and moves currentPos past them. While data is short, the unread
 * tail is moved to the buffer start when less than maxRead is free, and more is read synchronously
 * from the stream.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SolveTro
{
    /// <summary>
    /// разбирает поток с заголовками, возвращает данные, которые идут за заголовками
    /// </summary>
    public class MainParser : GeneralParser
    {

        /// <summary>
        /// есть ли заголовок в буфере
        /// </summary>
        private bool hasHeader;

        /// <summary>
        /// Value after the first colon of a content-type line; reset to empty before each new
        /// header.
        /// </summary>
        string contentType;
        private Int32 contentLength;

        private string timeStamp;
        private string binaryTimestamp;
        private string queryId;

        public string TimeStamp
        {
            get { return timeStamp; }
        }

        public string BinaryTimestamp
        {
            get { return binaryTimestamp; }
        }

        /// <summary>
        /// Gives the text of Guid.Empty until a QueryId line has been seen.
        /// </summary>
        public string QueryId
        {
            get { return queryId ?? Guid.Empty.ToString(); }
        }

        public MainParser(Stream stream)
            : base(stream)
        {
            // Header parsing is not tried until more than 14 bytes, the length of
            // "Content-Length", are unread.
            MinReceivedBytes = "Content-Length".Length;
            hasHeader = false;
            // -1 means no body length is known yet.
            contentLength = -1;
            contentType = string.Empty;
        }

        /// <summary>
        /// читает заголовок с текущей позиции, устанавливает значение Content-Length
        /// </summary>
        /// <returns></returns>
        private bool ReadHeader()
        {
            bool headerComplete = false;
            int point = currentPos;
            int oldPoint = point;
            int i = point + 1;
            for (; (!headerComplete && i < dataSize); i++)
            {
                if (buffer[point] == 13 && buffer[i] == 10)
                {
                    string hl = Encoding.UTF8.GetString(buffer, oldPoint, point - oldPoint);
                    oldPoint = i + 1;
                    hl.ToLower();

                    if (hl.StartsWith("content-length", StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes the first run of digits in the line, e.g. "Content-Length: 1024"
                        // gives 1024; a run beyond the Int32 range makes Parse throw.
                        Match m = Regex.Match(hl, @"\d+");
                        if (m != Match.Empty)
                        { contentLength = Int32.Parse(m.Value); }
                    }

                    // DataLen sets the same length, so if both lines appear, the later one wins.
                    if (hl.StartsWith("DataLen", StringComparison.OrdinalIgnoreCase))
                    {
                        Match m = Regex.Match(hl, @"\d+");
                        if (m != Match.Empty)
                        { contentLength = Int32.Parse(m.Value); }
                    }

                    if (hl.StartsWith("content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the text between the first and second colon is kept, so a value
                        // containing ':' is cut at that point.
                        string[] result = hl.Split(':');
                        if (result.Length > 1)
                        {
                            contentType = result[1].Trim();
                        }

                    }

                    if (hl.StartsWith("timestamp", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // The dots in the pattern match any character, so the pattern takes
                            // the first "date time"-shaped run in the line; with no match,
                            // timeStamp becomes an empty string.
                            Match m = Regex.Match(hl, @"\d*.\d*.\d* \d*:\d*:\d*");
                            timeStamp = m.ToString();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (hl.StartsWith("BinaryTimestamp", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] result = hl.Split(':');
                        if (result.Length > 1)
                        {
                            binaryTimestamp = result[1].Trim();
                        }
                    }

                    if (hl.StartsWith("QueryId", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] result = hl.Split(':');
                        if (result.Length > 1)
                        {
                            queryId = result[1].Trim();
                        }
                    }


                    // A blank line with no positive length seen yet does not end the header;
                    // scanning goes on to the next lines.
                    headerComplete = (hl == "" && contentLength > 0);
                }

                point = i;
            }

            if (headerComplete)
            {
                // Body starts right after the LF of the blank line.
                currentPos = i; tailSize = dataSize - currentPos;
            }
            else
            {
                // An incomplete header drops any length found; currentPos stays put, so the whole
                // header is scanned again once more data arrives.
                contentLength = -1;

            }
            return headerComplete;
        }

        /// <summary>
        /// возвращает описанный в заголовке кадр из буфера. если там нет полностью кадра или заголовка - возвращает null
        /// </summary>
        /// <returns></returns>
        public override byte[] GetNextData()
        {
            byte[] data = null;
            if (!hasHeader)
            {
                // Content type and length are cleared only between frames, so a header already
                // parsed keeps its values while its body is still arriving.
                contentLength = -1;
                contentType = string.Empty;
            }
            while (data == null)
            {
                // Example: contentLength 1000 with 1200 unread bytes copies 1000 bytes out and
                // leaves 200, which are then read as the start of the next header.
                if ((tailSize >= contentLength) && hasHeader && contentLength > 0)
                {
                    data = new byte[contentLength];
                    Buffer.BlockCopy(buffer, currentPos, data, 0, contentLength);

                    currentPos = currentPos + contentLength;
                    tailSize = dataSize - currentPos;

                    hasHeader = false;

                    return data;
                }

                if ((tailSize > MinReceivedBytes) && !hasHeader)
                {
                    hasHeader = ReadHeader();
                }

                if ((!hasHeader) || (tailSize < contentLength))
                {
                    // Compaction: with buffSize 256 KB, dataSize 230 KB and currentPos 200 KB, the
                    // 30 KB tail moves to offset 0 and dataSize becomes 30 KB. A body larger than
                    // the buffer is handled by UpdateBuffer growing it.
                    if ((buffSize - dataSize) < maxRead)
                    {
                        if ((tailSize != 0) && (currentPos != 0))
                        {
                            if (tailSize + currentPos <= buffer.Length)
                            {
                                Buffer.BlockCopy(buffer, currentPos, buffer, 0, tailSize);
                            }
                            else
                            {
                                throw new Exception("Ошибка: " + tailSize + " + " + currentPos + " > " + buffer.Length) ;
                            }
                        }

                        currentPos = 0;
                        dataSize = tailSize;
                    }
                    // Reads up to maxRead more bytes, then loops to try the body or header again.
                    if (UpdateBuffer(maxRead) == 0)
                    {
                        return null;
                    }

                }




            }
            return data;
        }


        public int ContentLength
        {
            get { return contentLength; }
        }

        public string ContentType
        {
            get { return contentType; }
        }
    }
}
