using System;

namespace FaceRecognition.Client.Report.Export
{
    /// <summary>
    /// One exported face event: when, who (as the face database names the person) and where.
    /// </summary>
    internal class FaceExportResult
    {
        public DateTime TimeUtc { get; set; }

        public string Groups { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }

        public string AdditionalInfo { get; set; }

        public string Channels { get; set; }
    }
}
