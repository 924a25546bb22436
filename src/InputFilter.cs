/// <summary>The settings values of the file readers.</summary>
public static class InputFilter
{
    public enum FormatTypes { unknown, Undefined, Gerber274x, Gerber274d, Excellon, Excellon1, Excellon2, ExcellonHP3070, Milling, HPGL1, HPGL2, ASCII, Picture, Document }

    public enum unit_t { INCH, MM }

    public enum omit_zeros_t { LEADING, TRAILING, EXPLICIT }

    public enum coordinate_t { ABSOLUTE, INCREMENTAL }

    public enum multiquadrant_t { unknown, ON, OFF }

    public enum interpolation_t { LINEARx1, LINEARx10, LINEARx01, LINEARx001, CW_CIRCULAR, CCW_CIRCULAR }

    public enum aperture_state_t { OFF, ON, FLASH }
}
