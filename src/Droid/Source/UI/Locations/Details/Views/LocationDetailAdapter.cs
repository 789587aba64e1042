/*
 * Shows one location as a list: row 0 is a header with phone, mail, address and route links plus
 * an optional appointment link, and each later row n shows location.Types[n-1] with its weekly
 * opening hours and a reachability check. Taps on header links raise LocationActionRequested with
 * the action and this location. A tap on a department's reachability views awaits
 * UpdateReachability, stores the result in reachableTexts at that department's index, then calls
 * NotifyItemChanged, so OnBindViewHolder redraws the row from the stored text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Utils;

namespace ZalneNex.Droid.Source.UI.Locations.Details.Views{public class LocationDetailAdapter:RecyclerView.Adapter{
/// <summary>
/// GetItemViewType returns HEADER_VIEW_TYPE only for position 0 and ITEM_VIEW_TYPE for every other
/// position, which keeps the offset of one between rows and Types.
/// </summary>
private const int HEADER_VIEW_TYPE=0;
/// <summary>
/// reachableTexts has one slot per department, in the same order as location.Types. Null means not
/// yet checked, empty means the check returned zero or less, and any other text is the arrival
/// message.
/// </summary>
private const int ITEM_VIEW_TYPE=1;private RFLocation location;bool _appointmentInquiryEnabled;string[]reachableTexts;
/// <summary>
/// One more than the number of departments because of the header, so a location with no types shows
/// only the header.
/// </summary>
public override int ItemCount{get{return location.Types.Count+1;}}
public delegate void OnLocationActionRequested(LocationAction action,RFLocation location);
/// <summary>
/// The header click handlers invoke this with ?.Invoke, so taps do nothing while no handler is
/// assigned.
/// </summary>
public OnLocationActionRequested LocationActionRequested{get;set;}
/// <summary>
/// The array is sized once here from Types.Count. The appointment link is enabled when at least one
/// type has a Type value of 2 or 10.
/// </summary>
public LocationDetailAdapter(RFLocation location){this.location=location;reachableTexts=new string[location.Types.Count];_appointmentInquiryEnabled=location.Types.FirstOrDefault(x=>x.Type==2||x.Type==10)!=null;}
/// <summary>
/// Diese Methode prüft auf Netzwerkverfügbarkeit und die Erreichbarkeit der eigenen Position zur ausgewählten Filiale
/// und Öffnungszeiten.
/// </summary>
public async Task<string>UpdateReachability(TypeViewHolder holder,LocationType type){if(!NetworkHelper.Connected()){DialogHelper.ShowNoInternet(holder.Reachable.Context);return null;}int seconds=await ServiceLocator.GetService<LocationService>().CanReachLocation(location,type);if(seconds>0){return $"Die Filiale liegt circa {seconds/60} Minuten von Ihnen entfernt. Ihre Ankunft ist innerhalb der Öffnungszeiten";}else{return"";}}
/// <summary>
/// Rows are told apart by holder class, not by position. Header rows copy contact data, and the
/// address takes two lines, for example "Hauptstr. 1\n12345 Stadt".
/// </summary>
public override void OnBindViewHolder(RecyclerView.ViewHolder holder,int position){if(holder is TopViewHolder){TopViewHolder v=holder as TopViewHolder;v.Phone.Text=location.Phone;v.Mail.Text=location.EMail;v.Address.Text=$"{location.Street}\n{location.Zip} {location.City}";
// The stored text selects one of three views. Null keeps the check button visible, which also
// happens after an offline tap, because UpdateReachability returns null then. Empty shows
// CanNotReachView. Any other text is shown in CanReachView.
if(_appointmentInquiryEnabled){v.Appointment.Visibility=ViewStates.Visible;}else{v.Appointment.Visibility=ViewStates.Gone;}}else if(holder is TypeViewHolder){TypeViewHolder viewholder=holder as TypeViewHolder;LocationType type=location.Types[position-1];viewholder.Type.Text=type.Title;var text=reachableTexts[position-1];if(text==null){viewholder.Reachable.Visibility=ViewStates.Visible;viewholder.CanReachView.Visibility=ViewStates.Gone;viewholder.CanNotReachView.Visibility=ViewStates.Gone;}else if(text.Length>0){viewholder.Reachable.Visibility=ViewStates.Gone;viewholder.CanReachView.Visibility=ViewStates.Visible;viewholder.CanReachView.Text=text;viewholder.CanNotReachView.Visibility=ViewStates.Gone;}else{viewholder.Reachable.Visibility=ViewStates.Gone;viewholder.CanReachView.Visibility=ViewStates.Gone;viewholder.CanNotReachView.Visibility=ViewStates.Visible;}
// Start and End are seconds since midnight; for example, 34200 becomes 09:30. A range from 0 to 0
// is shown as "00:00 Uhr - 24:00 Uhr", meaning open all day, instead of "00:00 - 00:00". All day
// rows are hidden first, so a recycled row shows no day that this department omits; a key other
// than the seven weekdays has no row and is skipped.
foreach(var group in viewholder.Groups.Values){group.Visibility=ViewStates.Gone;}
// A day shows hours only when Start and End are both set and Closed is not true. For example,
// Start 34200 and End 66600 give "09:30 Uhr - 18:30 Uhr". A day with Closed true shows
// "geschlossen", or the special notice on sunday. Otherwise the day's row stays hidden.
foreach(var key in type.OpeningTimes.Keys){if(!viewholder.Groups.ContainsKey(key)){continue;}var time=type.OpeningTimes[key];if(time.Start.HasValue&&time.End.HasValue&&(!time.Closed.HasValue||!time.Closed.Value)){var start=TimeSpan.FromSeconds(time.Start.Value);var end=TimeSpan.FromSeconds(time.End.Value);viewholder.Groups[key].Visibility=ViewStates.Visible;if(start.Hours==0&&start.Minutes==0&&end.Hours==0&&end.Minutes==0){viewholder.Days[key].Text=$"{0:00}:{0:00} Uhr - {24:00}:{end.Minutes:00} Uhr";}else{viewholder.Days[key].Text=$"{start.Hours:00}:{start.Minutes:00} Uhr - {end.Hours:00}:{end.Minutes:00} Uhr";}}else{if(time.Closed.HasValue&&time.Closed.Value){viewholder.Groups[key].Visibility=ViewStates.Visible;viewholder.Days[key].Text="geschlossen";if(key=="sunday"){viewholder.Days[key].Text="SCHAUSONNTAG: Keine Beratung, kein Verkauf!";}}else{viewholder.Groups[key].Visibility=ViewStates.Gone;}}}}}
/// <summary>
/// Click handlers are attached once per holder here rather than in OnBindViewHolder, where each
/// rebind would add them again. The department rows look up their row only when clicked.
/// </summary>
public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,int viewType){if(viewType==HEADER_VIEW_TYPE){View header=LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_location_detail_header,parent,false);TopViewHolder v=new TopViewHolder(header);v.Phone.Click+=(s,e)=>{LocationActionRequested?.Invoke(LocationAction.CallPhone,location);};v.Mail.Click+=(s,e)=>{LocationActionRequested?.Invoke(LocationAction.SendMail,location);};v.Route.Click+=(s,e)=>{LocationActionRequested?.Invoke(LocationAction.CalculateRoute,location);};v.Appointment.Click+=(s,e)=>{LocationActionRequested?.Invoke(LocationAction.SendAppointment,location);};return v;}else{View typeview=LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_location_detail_type,parent,false);TypeViewHolder vh=new TypeViewHolder(typeview);vh.Reachable.Click+=(s,e)=>{OnReachableButtonClicked(vh);};vh.CanNotReachView.Click+=(s,e)=>{OnReachableButtonClicked(vh);};vh.CanReachView.Click+=(s,e)=>{OnReachableButtonClicked(vh);};return vh;}}
/// <summary>
/// async void, because it runs from a click handler and nothing awaits it.
/// </summary>
private async void OnReachableButtonClicked(TypeViewHolder vh){
// The position is read when the tap happens, since a recycled holder may now show a different
// department. NoPosition means the holder has no current adapter position, so the tap is ignored.
// A null result from an offline check is stored as well, which keeps the button available.
int position=vh.AdapterPosition;if(position!=RecyclerView.NoPosition){string text=await UpdateReachability(vh,location.Types[position-1]);reachableTexts[position-1]=text;NotifyItemChanged(position);}}
public override int GetItemViewType(int position){return position==0?HEADER_VIEW_TYPE:ITEM_VIEW_TYPE;}
/// <summary>
/// Holds the header's five views, looked up once when the holder is created.
/// </summary>
public class TopViewHolder:RecyclerView.ViewHolder{
public TextView Phone;
public TextView Mail;
public TextView Address;
public TextView Route;
public TextView Appointment;
public TopViewHolder(View itemView):base(itemView){Phone=itemView.FindViewById<TextView>(Resource.Id.detailsPhone);Mail=itemView.FindViewById<TextView>(Resource.Id.detailsMail);Address=itemView.FindViewById<TextView>(Resource.Id.detailsAddress);Route=itemView.FindViewById<TextView>(Resource.Id.detailsRoute);Appointment=itemView.FindViewById<TextView>(Resource.Id.detailsAppointment);}
}
/// <summary>
/// Days and Groups share lowercase English weekday keys that match the keys of OpeningTimes. Groups
/// holds each day's container, whose visibility is switched, and Days holds its text.
/// </summary>
public class TypeViewHolder:RecyclerView.ViewHolder{
public TextView Type;
public TextView Reachable;
public TextView CanReachView;
public TextView CanNotReachView;
public Dictionary<string,TextView>Days=new Dictionary<string,TextView>();
public Dictionary<string,ViewGroup>Groups=new Dictionary<string,ViewGroup>();
/// <summary>
/// Only the seven weekday keys are added, so OnBindViewHolder skips any other OpeningTimes key
/// through its ContainsKey check.
/// </summary>
public TypeViewHolder(View itemView):base(itemView){Type=base.ItemView.FindViewById<TextView>(Resource.Id.typeTitle);Reachable=base.ItemView.FindViewById<TextView>(Resource.Id.detailsReachableTextView);Days.Add("monday",itemView.FindViewById<TextView>(Resource.Id.monday));Days.Add("tuesday",itemView.FindViewById<TextView>(Resource.Id.tuesday));Days.Add("wednesday",itemView.FindViewById<TextView>(Resource.Id.wednesday));Days.Add("thursday",itemView.FindViewById<TextView>(Resource.Id.thursday));Days.Add("friday",itemView.FindViewById<TextView>(Resource.Id.friday));Days.Add("saturday",itemView.FindViewById<TextView>(Resource.Id.saturday));Days.Add("sunday",itemView.FindViewById<TextView>(Resource.Id.sunday));Groups.Add("monday",itemView.FindViewById<ViewGroup>(Resource.Id.mondayGp));Groups.Add("tuesday",itemView.FindViewById<ViewGroup>(Resource.Id.tuesdayGp));Groups.Add("wednesday",itemView.FindViewById<ViewGroup>(Resource.Id.wednesdayGp));Groups.Add("thursday",itemView.FindViewById<ViewGroup>(Resource.Id.thursdayGp));Groups.Add("friday",itemView.FindViewById<ViewGroup>(Resource.Id.fridayGp));Groups.Add("saturday",itemView.FindViewById<ViewGroup>(Resource.Id.saturdayGp));Groups.Add("sunday",itemView.FindViewById<ViewGroup>(Resource.Id.sundayGp));CanReachView=itemView.FindViewById<TextView>(Resource.Id.canReach);CanNotReachView=itemView.FindViewById<TextView>(Resource.Id.cantReach);}
}}}
