<?xml version="1.0" encoding="utf-8"?>
<!-- Data-quality rules of the CCR report. One table row per finding, on the failing leaf;
     Position is the line of that leaf in the saved (indented) XML. Today comes from Helper.xml,
     which the program rewrites before each run. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" indent="no"/>
  <xsl:variable name="today" select="number(translate(document('Helper.xml')/Helper/Today, '-', ''))"/>

  <xsl:template match="/">
    <table border="1"><tr><th>Severity</th><th>Type</th><th>Description</th><th>Position</th></tr>
      <xsl:for-each select="Batch/BatchDate[number(translate(., '-', '')) &gt; $today]">
        <xsl:call-template name="row"><xsl:with-param name="text">Batch date should not be later than today</xsl:with-param></xsl:call-template>
      </xsl:for-each>
      <xsl:for-each select="Batch/MonthOfReport[../YearOfReport * 100 + . &gt; number(substring(translate(../BatchDate, '-', ''), 1, 6))]">
        <xsl:call-template name="row"><xsl:with-param name="text">Month of report should not be later than the batch date</xsl:with-param></xsl:call-template>
      </xsl:for-each>
      <xsl:for-each select="Batch/Report/ReportSummary/NoteCount[. != count(../../TransactionDetails)]">
        <xsl:call-template name="row"><xsl:with-param name="text">Note count should equal the number of notes listed for the report</xsl:with-param></xsl:call-template>
      </xsl:for-each>
      <xsl:for-each select="Batch/Report/ReportSummary/TotalValue[. != sum(../../TransactionDetails/Denomination)]">
        <xsl:call-template name="row"><xsl:with-param name="text">Total value should equal the sum of the denominations of the notes listed</xsl:with-param></xsl:call-template>
      </xsl:for-each>
      <xsl:for-each select="Batch/Report/Branch/BranchDetails/BranchAddress/CountryCode[. != 'IN']">
        <xsl:call-template name="row"><xsl:with-param name="text">The branch should be in India (country code IN)</xsl:with-param></xsl:call-template>
      </xsl:for-each>
      <xsl:for-each select="Batch/Report/TransactionDetails/DetectionDate[number(translate(., '-', '')) &gt; $today]">
        <xsl:call-template name="row"><xsl:with-param name="text">Detection date should not be later than today</xsl:with-param></xsl:call-template>
      </xsl:for-each>
    </table>
  </xsl:template>

  <xsl:template name="row">
    <xsl:param name="text"/>
    <tr><td>Error</td><td>Data quality</td><td><xsl:value-of select="$text"/></td><td>Line:<xsl:value-of select="2 + count(ancestor::*) + count(preceding::*) + count(preceding::*[*])"/></td></tr>
  </xsl:template>
</xsl:stylesheet>
