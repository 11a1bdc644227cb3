/*
 * Builds the items of a field report. Each footprint or diversion left on a route or a postcard
 * becomes one FieldReportItem tagged with its owner. Each item rolls once, when it is created, to
 * decide whether the police found it. FieldReportData adds a route's items through AddRoute and a
 * postcard's through AddPostcard, which numbers postcards Postcard1 to Postcard5 in the order
 * their IDs change.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Arch.Models;
using Core.Arch.Extensions;

namespace Core.Objects.Classes
{
    public class FieldReportItem
    {
        public FieldReportItemTypes itemType; 
        public bool discoveredByPolice;
        public int footprints;
        public int diversions;

        public FieldReportOwnerTypes owner;

        public enum FieldReportItemTypes
        {
            Footprint,
            Diversion,
        }

        public enum FieldReportOwnerTypes
        {
            Route,
            Postcard1,
            Postcard2,
            Postcard3,
            Postcard4,
            Postcard5,
            Count
        }

        public void RollForDiscovery(float chanceOfDiscovery = 0.5f)
        {
            // Random.value lies between 0 and 1 and the test is strict, so a chance of 0 never
            // marks the item found and 0.5 marks about half of items.
            discoveredByPolice = (Random.value < chanceOfDiscovery);
        }

        public FieldReportItem(FieldReportOwnerTypes _owner, FieldReportItemTypes _itemType, float _chanceOfDiscovery = 0.5f)
        {
            owner = _owner;
            itemType = _itemType;
            // The roll happens in the constructor, so each item is settled as soon as it is made.
            // Calling RollForDiscovery again rerolls it.
            RollForDiscovery(_chanceOfDiscovery);
        }
    }

    public class FieldReportData
    {
        /// <summary>
        /// -1 means no postcard has been added yet. The first call takes its ID and starts at
        /// Postcard1.
        /// </summary>
        int previousPostcardID = -1;
        FieldReportItem.FieldReportOwnerTypes currentPostcardType;

        /// <summary>
        /// Footprints are detected more often than diversions, 85 against 75 in 100.
        /// </summary>
        const float PROBABILITY_OF_DETECTING_FOOTPRINT = 0.85f;
        const float PROBABILITY_OF_DETECTING_DIVERSION = 0.75f;
        
        public Route relatedRoute;
        public List<FieldReportItem> reportItems = new List<FieldReportItem>();

        int[] stampUseByType = new int[(int)Core.Arch.Enums.StampTypes.Count];

        public void AddPostcard(int UniqueID, int footprints, int diversions)
        {
            if(previousPostcardID == -1)
            {
                previousPostcardID = UniqueID;
                currentPostcardType = FieldReportItem.FieldReportOwnerTypes.Postcard1;
            }

            //If the UID has changed then we are looking at a new postcard
            if (previousPostcardID != UniqueID)
            {
                // Only the previous ID is compared, so IDs 7, 7, 9, 7 give Postcard1, Postcard1,
                // Postcard2, Postcard3. A sixth change stays on Postcard5, because reaching Count
                // is pulled back.
                currentPostcardType = ++currentPostcardType;
                if (currentPostcardType == FieldReportItem.FieldReportOwnerTypes.Count)
                    currentPostcardType = FieldReportItem.FieldReportOwnerTypes.Postcard5;
                previousPostcardID = UniqueID;
            }

            FieldReportItem item;

            // Diversions are added before footprints. A count of 0 or below adds no items of that
            // kind.
            for (int i = 0; i < diversions; i++)
            {
                item = new FieldReportItem(currentPostcardType, FieldReportItem.FieldReportItemTypes.Diversion, PROBABILITY_OF_DETECTING_DIVERSION);
                reportItems.Add(item);
            }

            for (int i = 0; i < footprints; i++)
            {
                item = new FieldReportItem(currentPostcardType, FieldReportItem.FieldReportItemTypes.Footprint, PROBABILITY_OF_DETECTING_FOOTPRINT);
                reportItems.Add(item);
            }
        }

        public void AddRoute (Route route)
        {
            FieldReportItem item;

            for (int i = 0; i < route.Data.diversions; i++)
            {
                item = new FieldReportItem(FieldReportItem.FieldReportOwnerTypes.Route, FieldReportItem.FieldReportItemTypes.Diversion, PROBABILITY_OF_DETECTING_DIVERSION);
                reportItems.Add(item);
            }

            for (int i = 0; i < route.Data.footprints; i++)
            {
                item = new FieldReportItem(FieldReportItem.FieldReportOwnerTypes.Route, FieldReportItem.FieldReportItemTypes.Footprint, PROBABILITY_OF_DETECTING_FOOTPRINT);
                reportItems.Add(item);
            }

            // Each call replaces relatedRoute, while items from earlier calls stay in the list.
            relatedRoute = route;
        }
    }
}
