namespace Cybevel.TestPlanAutomation.Legacy
{
    using Cybevel.TestPlanAutomation.Results;

    /// <summary>
    /// Fiber result class
    /// </summary>
    internal class FiberResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FiberResult"/> class.
        /// </summary>
        /// <param name="fiberNumber">
        /// The fiber number.
        /// </param>
        /// <param name="wavelength">
        /// The wavelength the device was tested at.
        /// </param>
        public FiberResult(int fiberNumber, int wavelength)
        {
            // Fibre number and wavelength can only be set here. They identify the result for its
            // lifetime.
            this.FiberNumber = fiberNumber;
            this.Wavelength = wavelength;

            // The EStatus properties start as NotCompleted, not null, so a fresh result does not
            // read as passed. All measured values stay null until set.
            this.ILStatus = EStatus.NotCompleted;
            this.ILaStatus = EStatus.NotCompleted;
            this.ILbStatus = EStatus.NotCompleted;

            this.ReflectanceStatus = EStatus.NotCompleted;
            this.ReflectanceAStatus = EStatus.NotCompleted;
            this.ReflectanceBStatus = EStatus.NotCompleted;
            // ReflectanceCStatus and ORLStatus are plain ints, not EStatus, so they start at 0.
            // Their meaning comes from the code that reads them, not from EStatus.
            this.ReflectanceCStatus = 0;

            this.ORLStatus = 0;
        }

        /// <summary>
        /// Gets or sets the IL value.
        /// </summary>
        /// <value>The IL value.</value>
        public double? IL { get; set; }

        /// <summary>
        /// Gets or sets the ILa value.
        /// </summary>
        /// <value>The ILa value.</value>
        public double? ILa { get; set; }

        /// <summary>
        /// Gets or sets the ILb value.
        /// </summary>
        /// <value>The ILb value.</value>
        public double? ILb { get; set; }

        /// <summary>
        /// Gets or sets the reflectance value.
        /// </summary>
        /// <value>The reflectance value.</value>
        public double? Reflectance { get; set; }

        /// <summary>
        /// Gets or sets the reflectance A value.
        /// </summary>
        /// <value>The reflectance A value.</value>
        public double? ReflectanceA { get; set; }

        /// <summary>
        /// Gets or sets the reflectance B value.
        /// </summary>
        /// <value>The reflectance B value.</value>
        public double? ReflectanceB { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not IL passed against the provided or default limit.
        /// </summary>
        /// <value>A value indicating whether or not IL passed against the provided or default limit.</value>
        public EStatus? ILStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not IL on the A Side of the test passed against the provided or default limit.
        /// </summary>
        /// <value>A value indicating whether or not IL on the A Side of the test passed against the provided or default limit.</value>
        public EStatus? ILaStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not IL on the B Side of the test passed against the provided or default limit.
        /// </summary>
        /// <value>A value indicating whether or not IL on the B Side of the test passed against the provided or default limit.</value>
        public EStatus? ILbStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not reflectance passed against the provided or default limit.
        /// </summary>
        /// <value>A value indicating whether or not reflectance passed against the provided or default limit.</value>
        public EStatus? ReflectanceStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not reflectance on the A Side of the test passed against the provided or default limit.
        /// </summary>
        /// <value>A value indicating whether or not reflectance on the A Side of the test passed against the provided or default limit.</value>
        public EStatus? ReflectanceAStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not reflectance on the B Side of the test passed against the provided or default limit.
        /// </summary>
        /// <value>A value indicating whether or not reflectance on the B Side of the test passed against the provided or default limit.</value>
        public EStatus? ReflectanceBStatus { get; set; }

        /// <summary>
        /// Gets the wavelength.
        /// </summary>
        /// <value>
        /// The wavelength.
        /// </value>
        public int Wavelength { get; private set; }

        /// <summary>
        /// Gets or sets the fiber number.
        /// </summary>
        /// <value>The fiber number.</value>
        public int FiberNumber { get; private set; }

        /// <summary>
        /// Gets or sets the DUT length.
        /// </summary>
        /// <value>The DUT length.</value>
        public double? DUTLength { get; set; }

        /// <summary>
        /// Gets or sets the reflectance c.
        /// </summary>
        /// <value>The reflectance c.</value>
        public double? ReflectanceC { get; set; }

        /// <summary>
        /// Gets or sets the reflectance c status.
        /// </summary>
        /// <value>The reflectance c status.</value>
        public int? ReflectanceCStatus { get; set; }

        /// <summary>
        /// Gets or sets the reflectance c distance.
        /// </summary>
        /// <value>The reflectance c distance.</value>
        public double? ReflectanceCDistance { get; set; }

        /// <summary>
        /// Gets or sets the ORL.
        /// </summary>
        /// <value>The ORL.</value>
        public double? ORL { get; set; }

        /// <summary>
        /// Gets or sets the ORL status.
        /// </summary>
        /// <value>The ORL status.</value>
        public int? ORLStatus { get; set; }

        /// <summary>
        /// Gets or sets the polarity.
        /// </summary>
        /// <value>The polarity.</value>
        public int? Polarity { get; set; }

        /// <summary>
        /// Gets or sets the polarity connection.
        /// </summary>
        /// <value>The polarity connection.</value>
        public int? PolarityConnection { get; set; }
    }
}
