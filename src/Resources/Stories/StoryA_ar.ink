// Story A in Arabic: same knots, tags and choice names as StoryA.ink; only the text differs.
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
+ [(@RivaSanVitale) أسلك طريق البحيرة شمالًا.] -> RivaSanVitale.intro

= wolff
رجل بمعطف رمادي يراقب الرصيف. #SetPostcard() #SetImage(wolff_neutral) #AddClue()
يسألني إلى أين أنا ذاهب.
* [(@Aloof) أدير له ظهري.] -> wolff_aloof
* [(@Charismatic) أعرض عليه سيجارة.] -> wolff_other
* [(@Sly) أقول ميلانو، وأعني زيورخ.] -> wolff_other

= wolff_aloof
يهز كتفيه ويمضي. #UnlockStamp(MeetWolff)
~ JournalSnippet("Story", "J_A_1")
أبقي وجهي نحو جدول القطارات.
* [(@Complete)] -> hub

= wolff_other
يضحك، وينساني في الحال. #SetImage(wolff_happy) #UnlockStamp(MeetWolff)
~ JournalSnippet("Story", "J_A_2")
تنطلق الصافرة.
* [(@Complete)] -> hub

= luggage
~ JournalSnippet("Lyrics", "J_A_Lyrics_1")
~ JournalSnippet("Diary", "J_A_Diary_1")
~ JournalSnippet("Story", "J_A_Case_1")
~ JournalSnippet("Story", "J_A_Case_2")
~ JournalSnippet("Story", "J_A_Case_3")
حقيبتي حيث تركتها. لم يفتحها أحد. #SetPostcard() #SetImage(spy_Neutral) #SendMessage(فولف^شخص في المحطة يسأل عنك.^Footprint)
* [(@Complete)] -> hub

// Debug shortcut (the S key): skip the rest of Chiasso.
=== ChiassoComplete ===
-> RivaSanVitale.intro

=== RivaSanVitale ===
= intro
~ _Route1R = 4
~ _Route1T = 2
#SetLocation(RivaSanVitale) #SetNewspaper
جاسوس في محطة كياسو
الشرطة تفتش كل القطارات المتجهة شمالًا.
-> hub

= hub
#SetLocationTappables() #SetRoutes()
* [(@Boatman)] -> boatman
+ [(@Bellinzona) أركب قطار الليل شمالًا.] -> Bellinzona.intro

= boatman
مراكبي عجوز يعرض أن يعبر بي. #SetPostcard() #SetImage(boatman) #AddMisdirection()
* [(@Dramatic) أقفز إلى القارب.] -> boat_leap
* [(@Honorable) أدفع له الضعف.] -> boat_pay

= boat_leap
يترنح القارب مبتعدًا عن الرصيف. #UnlockStamp(HumanWarmth)
~ JournalSnippetWithImage("Story", "boatman", "J_A_3")
-> finale

= boat_pay
يضع النقود في جيبه دون كلمة.
~ JournalSnippetWithImage("Story", "boatman", "J_A_3")
-> finale

= finale
خلفي تختفي الحدود في الضباب. #EndGame(A)
انتهت الحرب بالنسبة لي.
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
حارس يقرأ أوراقي على ضوء مصباح. #SetPostcard() #SetImage(guard)
* [(@Forceful) أدفعه وأمضي.] -> guard_end
* [(@Sly) أريه تصريحًا مزورًا.] -> guard_end

= guard_end
يتركني أمر دون كلمة. #EndGame(A)
أبراج القلعة تراقبني وأنا أرحل.
* [(@Complete)] -> END
