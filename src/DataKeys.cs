/// <summary>
/// Names of saved data entries, used as strings, as UseTicketDialogScene does for ticket counts.
/// </summary>
public enum DataKeys
{
	TalentDataDict,
	CurrentTalentId,
	MainModel,
	NumberOfFeverTicketFree,
	NumberOfFeverTicketPurchase,
    NumberOfPurchasedTicketDict,
    HasPhotosDict,
    ReviewStatus
}
