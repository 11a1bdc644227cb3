// Story B: a night over the Monte Ceneri pass. Main story of Map B.
EXTERNAL JournalSnippet(category, snippet)
EXTERNAL JournalSnippetWithImage(category, imageSrc, snippet)
EXTERNAL HasSpycatcherCaughtYou()

// Risk and threat of the n-th route offered at the current location (read by the map).
VAR _Route1R = 1
VAR _Route1T = 0
VAR _Route2R = 8
VAR _Route2T = 4

-> Rivera.intro

=== function TodaysDate() ===
~ return "Aug_31"

=== Rivera ===
= intro
#SetLocation(Rivera)
-> hub

= hub
#SetLocationTappables() #SetRoutes()
* [(@Fischer)] -> fischer
* [(@Dog)] -> dog
+ [(@MonteCeneri) Climb the old mule track to the pass.] -> MonteCeneri.intro
+ [(@Smugglers) Ride over the pass on the smugglers' lorry.] -> MonteCeneri.smugglers

= fischer
A woman called Fischer mends a bicycle tyre by the station. #SetPostcard() #SetImage(fischer)
She asks if I know the mountain roads.
* [(@Honorable) I tell her the truth.] -> fischer_truth
* [(@Sly) I say I collect wild flowers.] -> fischer_lie

= fischer_truth
She draws me a map on the back of a ticket. #UnlockStamp(MeetFischer)
~ JournalSnippet("Story", "J_B_1")
I fold the ticket into my boot.
* [(@Complete)] -> ticket

// The ticket's map: the story opens the map by itself.
= ticket
#OpenMap()
-> hub

= fischer_lie
She names three flowers I have never heard of. #UnlockStamp(MeetFischer)
~ JournalSnippet("Story", "J_B_1")
I leave before she names a fourth.
* [(@Complete)] -> hub

= dog
A thin dog follows me along the platform. #SetPostcard() #SetImage(dog) #UnlockStamp(PetTheDog) #PlayAudio(dog_bark)
* [(@Complete)] -> hub

=== MonteCeneri ===
= intro
#SetLocation(MonteCeneri) #SetNewspaper
STORM CLOSES THE CENERI PASS
Travellers are told to wait for the morning train.
-> hub

= hub
#SetLocationTappables()
* [(@Shepherd)] -> shepherd

// The risky route: caught when the field reports have run the police distance down.
= smugglers
{ HasSpycatcherCaughtYou(): -> captured }
-> intro

= captured
The spycatcher's men stop the lorry below the pass. #SetPostcard() #SetImage(spycatcher) #ResetCluesMisdirectionsAfterCapture
They find nothing on me, and let me walk on at dawn.
* [(@Complete)] -> intro

= shepherd
A shepherd shares his fire with me. #SetPostcard() #SetImage(shepherd) #PlayAudio(fire_crackle, loop)
* [(@Charismatic) I tell him stories of the city.] -> shepherd_end
* [(@Aloof) I sleep with my back to him.] -> shepherd_end

= shepherd_end
At dawn he shows me the path down to the valley. #AddMisdirection() #EndGame(B)
~ JournalSnippetWithImage("Story", "shepherd", "J_B_2")
I walk on alone.
* [(@Complete)] -> END
