/*
 * Holds two base addresses for the synchronization service as public static fields that can be
 * reassigned.
 */
using System;

namespace TelviDor.WebApi
{
    public class UrlConstants
    {
        public static String SynchronizationUrl = "https://sync.example/api/v1/";
        public static String SynchronizationUrl2 = "https://sync.example/";
    }
}
