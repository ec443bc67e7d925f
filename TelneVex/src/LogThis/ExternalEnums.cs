/*
 * Defines plain enumerations for the LogThis logging options, with no logic beside them, so each
 * value's meaning depends on the code that reads it.
 */
namespace LogThis
{
    public enum elogheaderlevel
    {
        Level_1 = 0,
        Level_2 = 1,
        Level_3 = 2
    }

    public enum eloglevel
    {
        /// <summary>
        /// Numbering starts at 1, so default(eloglevel), which is 0, matches no named member.
        /// </summary>
        error = 1,
        warn = 2,
        info = 3,
        verbose = 4
    }

    public enum elognameformat
    {
        name_date = 0,
        date_name = 1
    }

    public enum elogperiod
    {
        none = 0,
        day = 1,
        week = 2,
        month = 3
    }

    public enum elogprefix
    {
        none = 0,
        dt = 1,
        loglevel = 2,
        dt_loglevel = 3
    }

    public enum elogprofile
    {
        /// <summary>
        /// No member is 0, so an unset elogprofile field holds an unnamed value.
        /// </summary>
        primary = 1,
        system = 2
    }

    public enum elogquotaformat
    {
        no_restriction = 0,
        kbytes = 1,
        rows = 2
    }

    public enum elogwhere
    {
        eventlog = 0,
        file = 1,
        eventlog_and_file = 2
    }
}
