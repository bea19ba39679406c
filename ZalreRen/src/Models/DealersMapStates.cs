namespace ZalreRen.Models
{
    /// <summary>
    /// Why the dealers map was opened; DealerViewModel stores it as an int in DealersMapState.
    /// SearchDealers opens the chosen dealer's page, SetDealerId hands the chosen dealer back to
    /// the onboarding.
    /// </summary>
    public enum DealersMapStates
    {
        SearchDealers = 0,
        SetDealerId = 1
    }
}
