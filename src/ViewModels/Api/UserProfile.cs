/*
 * Holds one user's profile as plain auto-properties: free text, yes/no flags and integer codes.
 * The profile page fills it from the service reply, writes picker choices into some of its integer
 * codes, and sends the whole object back on save. None of the setters shown raise a change
 * notification, so the page raises one for the whole Profile after replacing it.
 */
using System;
using Xamarin.Forms;

namespace Expand.ViewModels.Api
{
    public partial class UserProfile : ObservableObject
    {
        /// <summary>
        /// Integer code kept in step with the page's age picker: it is set to the chosen lookup
        /// entry's Key, or to 0 when nothing is chosen.
        /// </summary>
        public int Age {get;set;}		
		public bool AllowSmoking {get;set;}
		public int AlternateNumber {get;set;}		
		public string Benefits {get;set;}		
		public int BenefitType {get;set;}
		public bool ClubMember {get;set;}
		public bool Covered {get;set;}
		public string CoverDetail {get;set;}		
		public string CoverOptions {get;set;}		
		public bool DatingConsent {get;set;}
		public int DependantChildren {get;set;}		
		/// <summary>
		/// Set from the Key of the page's cache picker entry, and set to 0 when no entry is chosen.
		/// </summary>
		public int EventCacheDays {get;set;}		
		public string Education {get;set;}		
		public string EmailAddress {get;set;}		
		public string EmployerAddress {get;set;}
		public int EmployerCategory {get;set;}
		public int EmployerGrade {get;set;}
		public int EmployerIndustry {get;set;}
		public string EmployerName {get;set;}		
		public bool FreeDelegates {get;set;}		
		public string FullName {get;set;}		
		/// <summary>
		/// Code from the gender picker's Key; a saved value with no matching lookup entry is turned
		/// into 0 on load.
		/// </summary>
		public int Gender {get;set;}		
		public string Identification {get;set;}		
		public int IdentificationType {get;set;}		
		/// <summary>
		/// Income, Language, Province and MobileNetwork follow the same rule: each holds a lookup
		/// Key chosen in the page, or 0 when none is chosen.
		/// </summary>
		public int Income {get;set;}		
		public int JobTitle {get;set;}
		public int Language {get;set;}		
		public int MaritalStatus {get;set;}		
		public string Mobile {get;set;}
		public int MobileNetwork { get; set; }	
		public string Nationality {get;set;}		
		public string OneSignalId { get; set; }
		public string OperatingSystem { get; set; }
		public string PalmIdentification {get;set;}		
		public int Population {get;set;}		
		public string PostalAddress {get;set;}		
		public int Province {get;set;}		
		public bool PushEimerNotification {get;set;}		
		public bool PushPollNotification {get;set;}		
		public bool PushTeamBuildNotification {get;set;}		
		public bool ReceiveEventMatches {get;set;}		
		public bool ReceivePartnerEvents { get; set; }
		public bool ReceiveSurveys {get;set;}		
		public string ResUnit {get;set;}		
		public bool SecondaryBenefits {get;set;}		
		public string SecondaryBenefitsOptions {get;set;}		
		public bool SecondaryMedicals {get;set;}		
		public string SecondaryMedicalsOptions {get;set;}		
		public string StreetAddress {get;set;}		
		public string Suburb {get;set;}
		public string SurName {get;set;}		
		public bool UnpublishProfile {get;set;}		
		public int UserStatus {get;set;}		
		public string UserId {get;set;}
		public bool WhatsAppNotification { get; set; }
	}
}
