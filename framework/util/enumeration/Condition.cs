namespace JalvaTor.Framework.util.enumeration {

    /// <summary>
    /// How a search expression compares its field with its value. Synonyms share one value, the
    /// equality (value 0) being the default of a criterion.
    /// </summary>
    public enum Condition {
        EQUALS = 0,
        EQ = 0,
        Equally = 0,
        EQUAL_TO = 0,
        NOT_EQUAL_TO = 1,
        // A value that already holds % or _ is used as the pattern as it stands; otherwise LIKE
        // matches anywhere, LIKE_START at the start and LIKE_END at the end.
        LIKE = 2,
        Like = 2,
        LIKE_START = 3,
        LIKE_END = 4,
        GE = 5,
        GREATER_THAN_OR_EQUAL_TO = 5,
        LE = 6,
        LOWER_THAN_OR_EQUAL_TO = 6,
        CONTAIN_IN_INTEGER_LIST = 7,
        CONTAIN_IN_STRING_LIST = 8
    }
}
