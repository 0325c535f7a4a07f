/*
 * Adds no members to Exception, so only its type sets it apart.
 */
namespace TELDERIA.Data
{
    using System;

    public class HistoryCorruptedException : Exception
    {
    }
}
