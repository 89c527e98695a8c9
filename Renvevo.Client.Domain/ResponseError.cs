/*
 * Shapes a remote service's error reply. ResponseError wraps one RemoteServiceErrorInfo, which
 * holds a code, message, details, a free-form Data dictionary and per-field validation errors.
 * Each validation error lists the member names it concerns. Every part is nullable.
 */
using System;
using System.Collections.Generic;

namespace Renvevo.Client.Domain
{
    public class ResponseError
    {
        public RemoteServiceErrorInfo? Error
        {
            get;
            set;
        }
    }

    public class RemoteServiceErrorInfo
    {
        public string? Code
        {
            get;
            set;
        }

        public Dictionary<String, Object>? Data
        {
            get;
            set;
        }

        public string? Details
        {
            get;
            set;
        }

        public string? Message
        {
            get;
            set;
        }

        public RemoteServiceValidationErrorInfo[]? ValidationErrors
        {
            get;
            set;
        }
    }

    public class RemoteServiceValidationErrorInfo
    {
        public string[]? Members
        {
            get;
            set;
        }

        public string? Message
        {
            get;
            set;
        }
    }

}
