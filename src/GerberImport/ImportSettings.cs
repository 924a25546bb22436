namespace GerberImport
{
    /// <summary>
    /// The reader's running state while a file is parsed: the modes the file sets, the position
    /// and arc offsets of the last command, and the image and step-and-repeat parameters.
    /// </summary>
    public struct ImportSettings
    {
        public InputFilter.unit_t Units;
        public InputFilter.omit_zeros_t OmitZeros;
        public InputFilter.coordinate_t CoordinateMode;
        public InputFilter.interpolation_t interpolation;
        public InputFilter.multiquadrant_t multiquadrant;
        public InputFilter.aperture_state_t apertureState;

        /// <summary>The selected aperture; -1 before the first selection.</summary>
        public int lastUsedAperture;

        /// <summary>The position the last command moved to, and the one before it.</summary>
        public double CurrentX;
        public double CurrentY;
        public double PreviousX;
        public double PreviousY;
        public double ArcOffsetI;
        public double ArcOffsetJ;

        public double OriginX;
        public double OriginY;
        public double OffsetX;
        public double OffsetY;
        public double ScaleX;
        public double ScaleY;
        public bool MirrorX;
        public bool MirrorY;
        public bool SwapAxes;
        public double Rotation;
        public int StepCountX;
        public int StepCountY;
        public double StepDistanceX;
        public double StepDistanceY;

        /// <summary>True while the level polarity is dark.</summary>
        public bool _currentObjectPolarProperty;
        public bool _isImageNegative;
        public double _imageRotAngle;
        public int _imagePolar;

        public bool armFP;
        public bool armFL;
        public double scale;
        public double deltaScale;
        public double midX;
        public double midY;
        public bool compactExp;
        public bool absoluteConv;
        public int exponent;
        public double modifier;
        public int apertureCaptionLocation;
    }

    /// <summary>The operators of an aperture macro expression.</summary>
    public enum mathOperation
    {
        NoOperation,
        Addition,
        Substraction,
        Multiplication,
        Division,
        Expotention
    }
}
