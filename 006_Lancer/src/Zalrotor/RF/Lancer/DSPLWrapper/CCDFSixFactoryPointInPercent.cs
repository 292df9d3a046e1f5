namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The six probabilities at which the CCDF is read out, from 10 % down to 0.0001 % (the member
    /// names count the decades below 100 %); each value is the index of its point in the results'
    /// factory-selected points.
    /// </summary>
    public enum CCDFSixFactoryPointInPercent
    {
        CCDFSixFactoryPointAt1Percent = 0,
        CCDFSixFactoryPointAt01Percent = 1,
        CCDFSixFactoryPointAt001Percent = 2,
        CCDFSixFactoryPointAt0001Percent = 3,
        CCDFSixFactoryPointAt00001Percent = 4,
        CCDFSixFactoryPointAt000001Percent = 5
    }
}
