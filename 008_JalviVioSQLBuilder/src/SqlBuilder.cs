using System;
using System.Collections;
using System.Windows.Forms;

namespace JalviVio.SQLBuilder
{
    /// <summary>
    /// Turns the tables and linking lines on a diagram into a FROM clause. Each group of linked
    /// tables becomes one join expression; separate groups are joined by commas and mark the query
    /// as cartesian.
    /// </summary>
    public class SqlBuilder
    {
        private ArrayList movableItemList;
        private ArrayList connectingLineList;
        /// <summary>
        /// Parallel to outerArrayList: entry i is the join text for the table group at index i, so
        /// both lists must always be added to and removed from together.
        /// </summary>
        private ArrayList outerQueryList; 	// Contains a list of query strings, eg. InnerParts would contain = "table1.field1 = table2.field2"
        private ArrayList outerArrayList;	// Contains a list of seperate innerArrayLists, representing each seperate query part
        /// <summary>
        /// Set when more than one unlinked group remains, i.e. the FROM list would produce a cross
        /// product.
        /// </summary>
        private bool _cartesianQuery = false;
        public SqlBuilder(ArrayList movableItemList , ArrayList connectingLineList)
        {
            this.movableItemList = movableItemList;
            this.connectingLineList = connectingLineList;
            this.outerQueryList = new ArrayList();
            this.outerArrayList = new ArrayList();
        }
        //***************************************************************************
        // Insert items on diagram which are not connected with any connecting lines
        //***************************************************************************
        private void insertItemsNotConnectedToAnyConnectingLine()
        {
            // Tables with no line get their own comma-separated entry, but no group in
            // outerArrayList, so they are added only after all lines are processed.
            for (int i = 0; i < movableItemList.Count; i++)
            {
                MovableItem tempMovableItem = (MovableItem)movableItemList[i];
                bool flag = false;
                for (int j = 0; j < connectingLineList.Count; j++)
                {
                    ConnectingLine tempConnectingLine = (ConnectingLine)connectingLineList[j];
                    if (tempConnectingLine.startItem == tempMovableItem || tempConnectingLine.endItem == tempMovableItem)
                    {
                        flag = true;
                        break;
                    }

                }
                if (!flag)
                {
                    createNewQueryPart(tempMovableItem.tableName);
                }
            }
        }
        //************************************************************
        // Get Query: Returns the query string
        //************************************************************
        public string getQuery(out bool isCartesian)
        {
            createQueryParts();
            string query = "";
            string temp_query = "";
            // Joins all parts but the last with ", "; with no tables at all the last-element read
            // throws.
            for (int i = 0; i < outerQueryList.Count - 1; i++)
            {
                temp_query = (string)outerQueryList[i];
                query = query + temp_query + ", ";
            }
            temp_query = (string)outerQueryList[outerQueryList.Count - 1];
            query += temp_query;
            query = query.Insert(0, "FROM ");
            isCartesian = this._cartesianQuery;
            return query;
        }
        //**********************************************
        //Creates a copy of an Array list link layer only
        //**********************************************
        private ArrayList arrayListCopy(ArrayList sourceList)
        {
            ArrayList listtemp = new ArrayList();
            for (int i = 0; i < sourceList.Count; i++)
            {
                listtemp.Add(sourceList[i]);
            }
            return listtemp;
        }
        //********************************************************************************
        //Checks any one of another Connecting lines connect connected set of line to line
        //********************************************************************************
        private void doesAnyOtherConnectingLineConnectsAnAlreadyConnectedSet(ArrayList clList)
        {
            // Walks a copy because clList is shrunk inside the loop.
            ArrayList localConnectingLineList = arrayListCopy(clList);
            for (int j = 0; j < localConnectingLineList.Count; j++)
            {
                //********************
                //Get line attributes
                //********************
                ConnectingLine tempConnectingLine = (ConnectingLine)localConnectingLineList[j];
                MovableItem mi1 = tempConnectingLine.startItem;
                string tableName1 = mi1.tableName;
                string field1 = tempConnectingLine.getStartField();
                MovableItem mi2 = tempConnectingLine.endItem;
                string tableName2 = mi2.tableName;
                string field2 = tempConnectingLine.getEndField();
                string operation = tempConnectingLine.getOperation();
                //********************
                //Check if the field are within outerList
                //********************
                int outerArrayListIndex1 = this.isItemWithinOuterArrayList(this.outerArrayList, mi1);
                int outerArrayListIndex2 = this.isItemWithinOuterArrayList(this.outerArrayList, mi2);
                // Both ends already in the same group means the line adds a condition, not a new
                // table, so it becomes an AND on the existing ON clause.
                if (outerArrayListIndex1 != -1 && outerArrayListIndex2 != -1 && outerArrayListIndex1 == outerArrayListIndex2)
                {
                    //*************************
                    //Parameters of field OnScreen1 and OnScreen2, create another condition from sourceList
                    //*************************
                    this.addAnotherCondition(outerArrayListIndex1, tableName1, field1, tableName2, field2, operation);
                    //*************************
                    //Remove this entry from ArrayList
                    //*************************
                    clList.Remove(tempConnectingLine);
                }
            }
        }
        //**************************
        //Create the query parts
        //***************************
        public void createQueryParts()
        {
            // Lines are taken in order and consumed; the order they were drawn in decides which
            // table heads each join.
            ArrayList localConnectingLineList = this.arrayListCopy(this.connectingLineList);
            while (localConnectingLineList.Count != 0)
            {
                //********************
                //Get line attributes
                //********************
                ConnectingLine tempConnectingLine = (ConnectingLine)localConnectingLineList[0];
                localConnectingLineList.Remove(tempConnectingLine);
                MovableItem mi1 = tempConnectingLine.startItem;
                string tableName1 = mi1.tableName;
                string field1 = tempConnectingLine.getStartField();
                MovableItem mi2 = tempConnectingLine.endItem;
                string tableName2 = mi2.tableName;
                string field2 = tempConnectingLine.getEndField();
                string operation = tempConnectingLine.getOperation();
                string jt = tempConnectingLine.getJoining();

                //**********************
                //Check if fields are within outerArrayList
                //**********************
                int outerArrayListIndex1 = this.isItemWithinOuterArrayList(this.outerArrayList, mi1);
                int outerArrayListIndex2 = this.isItemWithinOuterArrayList(this.outerArrayList, mi2);
                //**********************
                // if OnScreen2 is not in the list
                //**********************
                if (outerArrayListIndex1 != -1 && outerArrayListIndex2 == -1)
                {
                    // The start table's group takes in the end table, appended at the tail of the
                    // join.
                    this.addItemToInnerArrayList(outerArrayListIndex1, mi2, field2, tableName1, field1, operation, jt);
                }
                //**********************
                // if OnScreen1 is not in the list
                //**********************
                if (outerArrayListIndex1 == -1 && outerArrayListIndex2 != -1)
                {
                    // The new table goes at the head of the join, so the relation is written
                    // reversed.
                    this.addInnerArrayListToItem(outerArrayListIndex2, mi1, field1, tableName2, field2, operation, jt);
                }
                //**********************
                // if OnScreen1 and OnScreen2 are not in th list
                //**********************
                if (outerArrayListIndex1 == -1 && outerArrayListIndex2 == -1)
                {
                    //returns index of the new list in outerArrayList
                    int addedAt = this.addItemToNewArrayList(mi1);
                    this.addItemToInnerArrayList(addedAt, mi2, field2, tableName1, field1, operation, jt);
                }
                //**********************
                // if OnScreen1 and OnScreen2 both are in the list but in different lists
                //***********************
                if (outerArrayListIndex1 != -1 && outerArrayListIndex2 != -1 && outerArrayListIndex1 != outerArrayListIndex2)
                {
                    // Two groups joined by this line are merged into the start table's group; the
                    // end table's group is removed.
                    this.mergeInnerArrayList(outerArrayListIndex1, tableName1, field1, outerArrayListIndex2, tableName2, field2, operation, jt);
                }
                //**********************
                // if OnScreen1 and Onscreen2 both in the list and in the same list
                //***********************
                if (outerArrayListIndex1 != -1 && outerArrayListIndex2 != -1 && outerArrayListIndex1 == outerArrayListIndex2)
                {
                    // A line linking two tables already in one group becomes an extra AND
                    // condition.
                    this.addAnotherCondition(outerArrayListIndex1, tableName1, field1, tableName2, field2, operation);
                }
                // After each placement, later lines that now fall inside one group are folded in
                // as conditions.
                this.doesAnyOtherConnectingLineConnectsAnAlreadyConnectedSet(localConnectingLineList);
            }//End while
            this.insertItemsNotConnectedToAnyConnectingLine();
            // More than one group left means tables without a joining path and hence a cross
            // product.
            if (outerQueryList.Count > 1)
                this._cartesianQuery = true;
        }
        //**********************
        //Check for OnScreen in OuterArrayList
        //**********************
        private int isItemWithinOuterArrayList(ArrayList outerArrayList, MovableItem mi)
        {
            for (int i = 0; i < outerArrayList.Count; i++)
            {
                ArrayList innerArrayList = (ArrayList)outerArrayList[i];
                if (this.isItemWithinInnerArrayList(innerArrayList, mi) != -1)
                {
                    return i;
                }
            }
            return -1;
        }
        //**********************
        // Check for OnScreen in  InnerArrayList
        //**********************
        private int isItemWithinInnerArrayList(ArrayList innerArrayList, MovableItem mi)
        {
            for (int i = 0; i < innerArrayList.Count; i++)
            {
                MovableItem temp = (MovableItem)innerArrayList[i];
                if (temp == mi)
                {
                    return i;
                }
            }
            return -1;
        }
        //*********************
        // Creates new condition based on ths if the condition formed is not part of innerArrayList
        //*********************
        private void addAnotherCondition(int outerArrayListIndex, string startTableName,
                                         string startTableFiled, string endTableName,
                                         string endTableFiled, string op)
        {
            // Buffer query from query part
            string query = (string)outerQueryList[outerArrayListIndex];
            // Append operator and new 'relation'
            string tempQuery = " AND ( "
                + startTableName + "." + startTableFiled
                + " " + op + " "
                + endTableName + "." + endTableFiled + " )";
            // Append to buffered query
            query += tempQuery;
            // Set outerQueryList item to parameter 'outerArrayListIndex' to equal the buffered relation
            outerQueryList[outerArrayListIndex] = query;
        }
        //************************
        // Merges two arrayLists of destinationIndex and sourceIndex
        //************************
        private void mergeInnerArrayList(int destinationIndex, string destTableName,
                                         string destTableField, int sourceIndex, string sourceTableName,
                                         string sourceTableField, string operation, string jt)
        {
            // Any join type chosen for this line is used between the merged parts.
            ArrayList destInnerArrayList = (ArrayList)outerArrayList[destinationIndex];
            ArrayList sourceInnerArrayList = (ArrayList)outerArrayList[sourceIndex];
            // merge source items into destination arrayList
            for (int x = 0; x < sourceInnerArrayList.Count; x++)
                destInnerArrayList.Add(sourceInnerArrayList[x]);
            // Generate condition relation
            string relationString = this.generateRelation(sourceTableName, sourceTableField, destTableName, destTableField, operation);
            // Merge Relation parts from source relation to destination relation
            this.mergeQueryPart(destinationIndex, sourceIndex, relationString, jt);
            // Clear inner source array
            sourceInnerArrayList.RemoveRange(0, sourceInnerArrayList.Count);
            // Remove the source list from outerArrayList
            outerArrayList.Remove(sourceInnerArrayList);
        }
        //*********************
        // if no of these item OnScreens in outerArrayList ,add these items
        //***********************
        private bool addItemToInnerArrayList(int outerArrayListIndex, MovableItem mi, string movableItemField, string mergeTableName,
                                             string mergeTableField, string operation, string jt)
        {
            // Returns false and adds nothing if mi is already in the group, so a table is never
            // joined twice.
            ArrayList innerArrayList = (ArrayList)outerArrayList[outerArrayListIndex];
            // Check if mi exist in InnerArrayList
            for (int i = 0; i < innerArrayList.Count; i++)
            {
                MovableItem temp = (MovableItem)innerArrayList[i];
                if (temp == mi)
                    return false;
            }
            innerArrayList.Add(mi);
            string relation = this.generateRelation(mi.tableName, movableItemField, mergeTableName, mergeTableField, operation);
            this.addToQueryPart(outerArrayListIndex, mi.tableName, relation, jt);
            return true;
        }
        //*********************
        // If no of these item OnScreens in outerArrayList ,add these items
        //*********************
        private bool addInnerArrayListToItem(int outerArrayListIndex, MovableItem mi, string movableItemField, string mergeTableName,
                                             string mergeTableField, string operation, string jt)
        {
            ArrayList innerArrayList = (ArrayList)outerArrayList[outerArrayListIndex];
            // Check if mi exist in InnerArrayList
            for (int i = 0; i < innerArrayList.Count; i++)
            {
                MovableItem temp = (MovableItem)innerArrayList[i];
                if (temp == mi)
                    return false;
            }
            innerArrayList.Add(mi);
            // This handles relation reversal because 'mi' will be merged to 'mergeTableName'
            string relation = this.generateRelation(mergeTableName, mergeTableField, mi.tableName, movableItemField, operation);
            this.addToQueryPartHead(outerArrayListIndex, mi.tableName, relation, jt);
            return true;
        }
        //*********************
        //Adding item to new arrayList in OuterArrayList
        //*********************
        private int addItemToNewArrayList(MovableItem mi)
        {
            ArrayList newInnerArrayList = new ArrayList();
            newInnerArrayList.Add(mi);
            outerArrayList.Add(newInnerArrayList);
            this.createNewQueryPart(mi.tableName);
            // The new group is always last, so its index is Count - 1.
            return outerArrayList.Count - 1;
        }
        //********************
        // Create a new query part with tableName as new condition
        //********************
        private void createNewQueryPart(string tableName)
        {
            // Buffer tablename
            string query = tableName;
            // Append buffered query at the end of the outerQueryList
            outerQueryList.Add(query);
        }
        //******************
        // Adds the parameter query condition with a tablename at the end
        //******************
        private void addToQueryPart(int index,
                                    string addedTableName,
                                    string relation,
                                    string joinType)
        {
            string newQuery = string.Empty;

            // Check if source relation has a join in it
            // Simple Match is to check for the object type
            bool hasJoin = false;
            // A part that already holds a join is wrapped in parentheses before another is added,
            // for example "( A INNER JOIN B ON ... ) LEFT OUTER JOIN C ON ...", which
            // nesting-sensitive dialects such as Access require.
            if (outerQueryList[index].ToString().IndexOf("INNER JOIN") >= 0
                || outerQueryList[index].ToString().IndexOf("LEFT OUTER JOIN") >= 0
                || outerQueryList[index].ToString().IndexOf("RIGHT OUTER JOIN") >= 0)
                hasJoin = true;
            if (hasJoin)
            {
                newQuery = " ( " + outerQueryList[index] +
                            " ) " + joinType + " " +
                                addedTableName + relation;
            }
            else
            {
                newQuery = " " + outerQueryList[index] +
                            " " + joinType + " " +
                                addedTableName + relation;
            }
            // Update index query
            outerQueryList[index] = newQuery;
        }
        //******************
        // Adds the parameter query condition with a tablename on top
        //******************
        private void addToQueryPartHead(int index, string addedTableName, string relation, string joinType)
        {
            string newQuery = string.Empty;

            // Check if source relation has a join in it
            // Simple Match is to check for the object type
            bool hasJoin = false;
            if (outerQueryList[index].ToString().IndexOf("INNER JOIN") >= 0
                || outerQueryList[index].ToString().IndexOf("LEFT OUTER JOIN") >= 0
                || outerQueryList[index].ToString().IndexOf("RIGHT OUTER JOIN") >= 0)
                hasJoin = true;

            if (hasJoin)
            {
                newQuery = addedTableName + " " + joinType + " ( " +
                    outerQueryList[index] + " ) " + relation;
            }
            else
            {
                newQuery = addedTableName + " " + joinType + " " +
                    outerQueryList[index] + " " + relation;
            }
            // Update index query
            outerQueryList[index] = newQuery;
        }
        //******************
        // Merges two query strings, destMergedEntity .. sourceMergedEntity
        //******************
        private void mergeQueryPart(int destPartIndex, int srcPartIndex, string relation, string joinType)
        {
            // Both sides are parenthesised, giving "( dest ) jt ( src ) ON ...".
            string destPart = " ( " + outerQueryList[destPartIndex] + " ) ";
            string srcPart = " ( " + outerQueryList[srcPartIndex] + " ) ";
            // Merge both parts together with a relation
            string newPart = destPart + joinType + srcPart + relation;
            outerQueryList[destPartIndex] = newPart;
            // Removal must come after writing the destination entry; if srcPartIndex is lower than
            // destPartIndex, the indices then shift down by one.
            outerQueryList.RemoveAt(srcPartIndex);
        }
        //**********************************************************************
        //Construct a condition from sourceTable.field operator mergeWithTable.field
        //**********************************************************************
        private string generateRelation(string mergeTableName, string mergeTableField, string sourceTableName, string sourceTableField, string operation)
        {
            string relation;
            // No spaces are put around the operator, so it must carry its own, e.g. " = ". The
            // result reads " ON B.x=A.y".
            relation = " ON " + sourceTableName + "." + sourceTableField + operation + mergeTableName + "." + mergeTableField;
            return relation;
        }
    }//End of Class SqlBuilder

}//End Of namespace
