/*
 * Error codes are int constants numbered in one run from 2000 to 2012, and a new code takes the
 * next free number. Because const values are copied into calling assemblies when they compile,
 * changing an existing number also means rebuilding everything that uses it.
 */
namespace Telvidor.Application.Contract.Models
{
    /// <summary>
    /// Error codes of the synchronization handlers, sent in Result.ErrorCode.
    /// </summary>
    public static class ErrorCode
    {
        public const int NotFound = 2000;
        public const int DataNotFound = 2001;
        public const int DataExists = 2002;
        public const int EntityAlreadyExist = 2003;
        public const int ValidationError = 2004;
        public const int InvalidOperation = 2005;
        public const int DatabaseError = 2006;
        public const int DeletedEntities = 2007;
        public const int EntityConstraint = 2008;
        public const int EntityWithTargetFieldNotExist = 2009;
        public const int IncomeCanceled = 2010;
        public const int IngredientMove = 2011;
        public const int LoyaltyOrderAlreadyRedeemed = 2012;
    }
}
