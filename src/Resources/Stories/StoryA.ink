// Story A: a spy's short journey north from the border at Chiasso. Main story of Map A.
EXTERNAL JournalSnippet(category, snippet)
EXTERNAL JournalSnippetWithImage(category, imageSrc, snippet)
EXTERNAL HasSpycatcherCaughtYou()

// Risk and threat of the n-th route offered at the current location (read by the map).
VAR _Route1R = 2
VAR _Route1T = 1

-> Chiasso.intro

=== function TodaysDate() ===
~ return "Aug_29"

=== Chiasso ===
= intro
#SetLocation(Chiasso)
-> hub

= hub
#SetLocationTappables() #SetRoutes()
* [(@Wolff)] -> wolff
* [(@Luggage)] -> luggage
+ [(@RivaSanVitale) Take the lakeside road north.] -> RivaSanVitale.intro

= wolff
A man in a grey coat watches the platform. #SetPostcard() #SetImage(wolff_neutral) #AddClue()
He asks where I am headed.
* [(@Aloof) I turn my back on him.] -> wolff_aloof
* [(@Charismatic) I offer him a cigarette.] -> wolff_other
* [(@Sly) I say Milan, and mean Zurich.] -> wolff_other

= wolff_aloof
He shrugs and walks away. #UnlockStamp(MeetWolff)
~ JournalSnippet("Story", "J_A_1")
I keep my face to the timetable.
* [(@Complete)] -> hub

= wolff_other
He laughs, and forgets me at once. #SetImage(wolff_happy) #UnlockStamp(MeetWolff)
~ JournalSnippet("Story", "J_A_2")
The whistle blows.
* [(@Complete)] -> hub

= luggage
~ JournalSnippet("Lyrics", "J_A_Lyrics_1")
~ JournalSnippet("Diary", "J_A_Diary_1")
~ JournalSnippet("Story", "J_A_Case_1")
~ JournalSnippet("Story", "J_A_Case_2")
~ JournalSnippet("Story", "J_A_Case_3")
My case is where I left it. Nobody has opened it. #SetPostcard() #SetImage(spy_Neutral) #SendMessage(Wolff^Someone at the station is asking about you.^Footprint)
* [(@Complete)] -> hub

// Debug shortcut (the S key): skip the rest of Chiasso.
=== ChiassoComplete ===
-> RivaSanVitale.intro

=== RivaSanVitale ===
= intro
~ _Route1R = 4
~ _Route1T = 2
#SetLocation(RivaSanVitale) #SetNewspaper
SPY SEEN AT CHIASSO STATION
Police are searching every train to the north.
-> hub

= hub
#SetLocationTappables() #SetRoutes()
* [(@Boatman)] -> boatman
+ [(@Bellinzona) Take the night train north.] -> Bellinzona.intro

= boatman
An old boatman offers a crossing. #SetPostcard() #SetImage(boatman) #AddMisdirection()
* [(@Dramatic) I leap aboard.] -> boat_leap
* [(@Honorable) I pay him double.] -> boat_pay

= boat_leap
The boat lurches from the pier. #UnlockStamp(HumanWarmth)
~ JournalSnippetWithImage("Story", "boatman", "J_A_3")
-> finale

= boat_pay
He pockets the coins without a word.
~ JournalSnippetWithImage("Story", "boatman", "J_A_3")
-> finale

= finale
Behind me the border fades into the mist. #EndGame(A)
The war is over, for me.
* [(@Complete)] -> END

// Outside the free locations: arriving here meets the purchase gate.
=== Bellinzona ===
= intro
#SetLocation(Bellinzona)
-> hub

= hub
#SetLocationTappables()
* [(@Guard)] -> guard

= guard
A guard reads my papers by lamplight. #SetPostcard() #SetImage(guard)
* [(@Forceful) I push past him.] -> guard_end
* [(@Sly) I show him a forged pass.] -> guard_end

= guard_end
He lets me through without a word. #EndGame(A)
The castle towers watch me go.
* [(@Complete)] -> END
